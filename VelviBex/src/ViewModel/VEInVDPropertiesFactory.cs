/*
 * Places a vector element dropped from the toolbox onto a floor. It either fills a cell of a
 * mobile display under the drop point, or lands near the pointer with the room under it, or else
 * the floor, as parent. Update chooses the target and position. UpdateVectorElement then registers
 * the element, adds it to the floor's vector drawing and records the parent relationship through
 * ParentHomeDrawingViewModel, which must be set before Update is called.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using VelviBex.Model;
using WELLERO.Model;
using log4net;

namespace VelviBex.ViewModel
{
    class VEInVDPropertiesFactory
    {
        private HomeDrawingViewModel parentHomeDrawingViewModel;
        public HomeDrawingViewModel ParentHomeDrawingViewModel
        {
            get
            { return parentHomeDrawingViewModel; }
            set
            { parentHomeDrawingViewModel = value; }
        }

        private static readonly ILog AppFlowLog = LogManager.GetLogger("CurrentAppFlowLog");

        /// <summary>
        /// End user drag drop the toolbox item onto MobileDisplay or Room and Model updated.
        /// </summary>
        internal void Update(Floor floor, VEInVDProperties veInVD, Point translateVector)
        {
            MobileDisplayProperties mobileDispProps = null;
            int tapNumber = -1;
            // The display branch needs both a hit and a non-negative cell index. The element takes
            // the cell's top-left corner and is afterwards attached to that cell.
            if (ParentHomeDrawingViewModel.SelectMobileDisplayUnderPoint(translateVector, out mobileDispProps, out tapNumber) && tapNumber >= 0)
            {
                Rect machingCell = mobileDispProps.CellRectangles[tapNumber];
                UpdateVectorElement(floor, veInVD, machingCell.X, machingCell.Y, mobileDispProps);
                
                //Attach VE to mobile display
                mobileDispProps.AttachVeToCell(tapNumber, veInVD);
                AppFlowLog.Debug("Added " + veInVD.ToShortString() + " On parent MobileDisplay. On parent Floor: " + floor.Name);
            }
            else //Update Position according to translateVector
            {
                WELLERO.Model.IRomObject romObject = floor;
                // The room is looked up at the unshifted drop point, before the offset below moves
                // it.
                Room room = floor.TryGetRoomAtPoint(translateVector);

                //Modify TranslateVector to make it at center of mouse point
                Point toCenterMousePoint = ParentHomeDrawingViewModel.DTP.TransformByRealInversedScale(new Point(-50, -50));
                TranslateTransform translate = new TranslateTransform(toCenterMousePoint.X, toCenterMousePoint.Y);
                translateVector = translate.Transform(translateVector);

                if (room != null)
                {
                    romObject = room;
                }
                UpdateVectorElement(floor, veInVD, translateVector.X, translateVector.Y, romObject);
            }
        }

        /// <summary>
        /// The element gets its resource path from its class and protocol name, and an object id,
        /// before it is added to the drawing and linked to its parent. When connections are hidden,
        /// its input and output VSEs start hidden.
        /// </summary>
        private void UpdateVectorElement(Floor floor, VEInVDProperties veInVD, double left, double top, IRomObject parent)
        {
            VectorElementsManager.Key vek = new VectorElementsManager.Key(veInVD.VE.Class, veInVD.VE.ProtocolName);
            veInVD.VERelativePath = VectorElementsManager.GetResourceDescriptorForTypeNumber(vek).Path;
            veInVD.TranslateX = left;
            veInVD.TranslateY = top;

            ParentHomeDrawingViewModel.Correlations.RegisterAndAssignObjectId(veInVD);

            floor.VectorDrawing.AddVEInVDProperties(veInVD);
            veInVD.DisplayZOrderPriority = 10;
            veInVD.FixBoundingRect();
            ParentHomeDrawingViewModel.AttachAdornerPaintEvent(veInVD);
            if (ParentHomeDrawingViewModel.IsShowConnections == false)
            {
                veInVD.VE.AreInputVSEsVisible = false;
                veInVD.VE.AreOutputVSEsVisible = false;
            }
            
            //Create parent connection
            ParentHomeDrawingViewModel.Correlations.CreateParentChildRelationship(parent, veInVD);

            ParentHomeDrawingViewModel.Events.SuggestInvalidateForAdded(veInVD);
        }
    }
}
