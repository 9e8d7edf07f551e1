/*
 * Defines a serializable exception that carries the editor type that failed and the raw editor
 * parameter text, so handlers can report the offending setting. Both extra values travel through
 * the serialization constructor and GetObjectData under the keys fEditorType and fEditorValue.
 */
namespace WELLERO.Helpers
{
    using WELLERO.Model;
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class MemCellEditorParameterException : Exception
    {
        /// <summary>
        /// Left at the enum's zero value and null by the three plain constructors; the throw sites
        /// in MemCellEditorParametersHelper fill them through object initializers.
        /// </summary>
        private MemCellValueEditorTypes fEditorType;
        private string fEditorValue;

        public MemCellEditorParameterException()
        {
        }

        public MemCellEditorParameterException(string message) : base(message)
        {
        }

        public MemCellEditorParameterException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Restores the two extra values after the base state; the editor type is read back as text
        /// and turned into the enum with Enum.Parse.
        /// </summary>
        protected MemCellEditorParameterException(SerializationInfo info, StreamingContext context)
         : base(info, context)
        {
            if (info != null)
            {
                this.EditorType = (MemCellValueEditorTypes) Enum.Parse(typeof(MemCellValueEditorTypes), info.GetString("fEditorType"));
                this.EditorValue = info.GetString("fEditorValue");
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            if (info != null)
            {
                // The enum goes in as its own type while the reading constructor fetches it with
                // GetString, so both sides must keep the same key names.
                info.AddValue("fEditorType", this.EditorType);
                info.AddValue("fEditorValue", this.EditorValue);
            }
        }

        public MemCellValueEditorTypes EditorType
        {
            get
            {
                return this.fEditorType;
            }
            set
            {
                this.fEditorType = value;
            }
        }

        public string EditorValue
        {
            get
            {
                return this.fEditorValue;
            }
            set
            {
                this.fEditorValue = value;
            }
        }
    }
}
