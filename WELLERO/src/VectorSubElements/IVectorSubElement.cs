/*
 * A named, tooltipped collection of WPF visuals, reachable by index, by name or by group, plus an
 * enum tagging sub-elements as visual, input, output or clickable.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Utils.Localisation;

namespace WELLERO.VectorSubElements
{
	public interface IVectorSubElement
	{
		int Count
		{
			get;
		}

		Visual VisualAtIndex( int index );

		void Clear();

		string Name
		{
			get;
			set;
		}

		XmlLocalString ToolTip
		{
			get;
			set;
		}

		Visual GetNamedVisual( string visualName );

		List<Visual> GetVisualsInGroup( string groupName );
	}

	public enum VectorSubElementType
	{
		Visual		= 0,
		Input		= 1,
		Output		= 2,
		Clickable	= 3
	}
}
