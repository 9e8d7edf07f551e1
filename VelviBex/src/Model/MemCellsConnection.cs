using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Utils.Extensions;
using VelviBex.Utils;
using WELLERO.Model;
using WELLERO.Visuals.DisplayOnly;

namespace VelviBex.Model
{
    /// <summary>
    /// One direction of a link between a memory cell of one element and a memory cell of another.
    /// CorrelationsManager stores both directions under the same Id: the forward one in the
    /// source's descriptor and its mirror (source and target swapped) in the target's descriptor.
    /// On screen it is a line between the two sub-elements; when the two elements are on
    /// different floors, each floor shows a line from its element to a steps icon instead.
    /// </summary>
    public class MemCellsConnection : IVisualRepresentation
    {
        private const double StepsIconSize = 64;
        private const double StepsIconDistance = 96;

        private readonly CorrelationsManager fCorrelations;
        private Rect fSourceStepsIconRect = Rect.Empty;
        private Rect fTargetStepsIconRect = Rect.Empty;

        public MemCellsConnection(int id, CorrelationsManager correlations, int sourceId, int targetId, int sourceMemCellId, int targetMemCellId, string sourceVSEName, string targetVSEName)
        {
            Id = id;
            fCorrelations = correlations;
            SourceId = sourceId;
            TargetId = targetId;
            SourceMemCellId = sourceMemCellId;
            TargetMemCellId = targetMemCellId;
            SourceVSEName = sourceVSEName;
            TargetVSEName = targetVSEName;
            Visible = true;
            VisualRepresentationState = VisualRepresentationState.Unchanged;
            DisplayZOrderPriority = Consts.MemCellsConnectionDisplayZOrderPriority;
        }

        #region connection data
        /// <summary>
        /// Shared by the forward connection and its mirror.
        /// </summary>
        public int Id { get; private set; }
        public int SourceId { get; set; }
        public int TargetId { get; set; }
        public int SourceMemCellId { get; set; }
        public int TargetMemCellId { get; set; }
        public string SourceVSEName { get; set; }
        public string TargetVSEName { get; set; }

        /// <summary>
        /// Object id of the floor the source element lies on, or 0 when it has none.
        /// </summary>
        public int SourceFloorId
        {
            get { return FindFloorId(SourceId); }
        }

        public int TargetFloorId
        {
            get { return FindFloorId(TargetId); }
        }

        /// <summary>
        /// Where the steps icon of a link to another floor stands on the source floor. Until set
        /// it lies to the right of the source sub-element.
        /// </summary>
        public Rect SourceStepsIconRect
        {
            get
            {
                if (fSourceStepsIconRect.IsEmpty)
                    fSourceStepsIconRect = DefaultStepsIconRect(SourceId, SourceVSEName);
                return fSourceStepsIconRect;
            }
            set { fSourceStepsIconRect = value; }
        }

        /// <summary>
        /// Where the steps icon stands on the target floor.
        /// </summary>
        public Rect TargetStepsIconRect
        {
            get
            {
                if (fTargetStepsIconRect.IsEmpty)
                    fTargetStepsIconRect = DefaultStepsIconRect(TargetId, TargetVSEName);
                return fTargetStepsIconRect;
            }
            set { fTargetStepsIconRect = value; }
        }

        /// <summary>
        /// The mirror of this connection, stored in the target's descriptor; null when there is
        /// none.
        /// </summary>
        public MemCellsConnection GetTarget()
        {
            if (!fCorrelations.Connections.ContainsKey(TargetId)) return null;
            foreach (MemCellsConnection mcc in fCorrelations.Connections[TargetId].AllConnections)
            {
                if (mcc.Id == Id && mcc.TargetId == SourceId && mcc != this)
                    return mcc;
            }
            return null;
        }
        #endregion

        #region IVisualRepresentation
        /// <summary>
        /// The connection id, which its generator already hands out from
        /// Consts.MemCellsConnectionVisualIdBase up, so it never clashes with an element id.
        /// </summary>
        public int VisualRepresentationId
        {
            get { return Id; }
        }

        public bool Visible { get; set; }
        public VisualRepresentationState VisualRepresentationState { get; set; }
        public int DisplayZOrderPriority { get; set; }

        public void ResetRepresentationState()
        {
            VisualRepresentationState = VisualRepresentationState.Unchanged;
        }

        /// <summary>
        /// Each visual's Tag is the object id of the floor it is drawn on.
        /// </summary>
        public IList<DisplayOnlyVisual> CreateVisuals(double scale)
        {
            List<DisplayOnlyVisual> result = new List<DisplayOnlyVisual>(4);

            Point? sourcePoint = GetVSECenter(SourceId, SourceVSEName);
            Point? targetPoint = GetVSECenter(TargetId, TargetVSEName);
            if (sourcePoint == null || targetPoint == null) return result;

            Pen pen = new Pen(Brushes.Black, 3);
            int sourceFloorId = SourceFloorId;
            int targetFloorId = TargetFloorId;
            if (sourceFloorId == targetFloorId)
            {
                result.Add(CreateLine(pen, sourcePoint.Value, targetPoint.Value, scale, sourceFloorId));
            }
            else
            {
                Rect sourceRect = SourceStepsIconRect;
                Rect targetRect = TargetStepsIconRect;
                result.Add(CreateLine(pen, sourcePoint.Value, sourceRect.GetCenterPoint(), scale, sourceFloorId));
                result.Add(CreateStepsIcon(pen, sourceRect, scale, sourceFloorId));
                result.Add(CreateLine(pen, targetRect.GetCenterPoint(), targetPoint.Value, scale, targetFloorId));
                result.Add(CreateStepsIcon(pen, targetRect, scale, targetFloorId));
            }
            return result;
        }

        public event EventHandler<AdornerPaintEventArgs> AdornerPaint;

        protected void OnAdornerPaint(AdornerPaintEventArgs ea)
        {
            if (AdornerPaint != null)
                AdornerPaint(this, ea);
        }
        #endregion

        #region helpers
        private DisplayOnlyVisual CreateLine(Pen pen, Point start, Point end, double scale, int floorId)
        {
            DisplayOnlyLine line = new DisplayOnlyLine(pen, start, end);
            line.Properties.Scale = scale;
            line.DisplayZOrderPriority = DisplayZOrderPriority;
            line.Tag = floorId;
            line.VisualRole = VisualRole.Connection;
            line.RefreshDrawing(false);
            return line;
        }

        private DisplayOnlyVisual CreateStepsIcon(Pen pen, Rect rect, double scale, int floorId)
        {
            DisplayOnlyRectangle icon = new DisplayOnlyRectangle(pen, Brushes.LightYellow, rect.Left, rect.Top, rect.Right, rect.Bottom, 8, 8);
            icon.Properties.Scale = scale;
            icon.DisplayZOrderPriority = DisplayZOrderPriority;
            icon.Tag = floorId;
            icon.VisualRole = VisualRole.Connection;
            icon.RefreshDrawing(false);
            return icon;
        }

        private Point? GetVSECenter(int objectId, string vseName)
        {
            VEInVDProperties ve = fCorrelations.TryToGetObjectWithId(objectId) as VEInVDProperties;
            if (ve == null) return null;
            VSEInVEProperties vse = ve.VE.GetVSEByName(vseName);
            if (vse == null) return null;
            return vse.FixedBoundingRect.GetCenterPoint();
        }

        private Rect DefaultStepsIconRect(int objectId, string vseName)
        {
            Point? center = GetVSECenter(objectId, vseName);
            if (center == null) return new Rect(0, 0, StepsIconSize, StepsIconSize);
            return new Rect(center.Value.X + StepsIconDistance - StepsIconSize / 2, center.Value.Y - StepsIconSize / 2, StepsIconSize, StepsIconSize);
        }

        /// <summary>
        /// Walks up the parent ids until a floor is met; 0 when the chain ends first.
        /// </summary>
        private int FindFloorId(int objectId)
        {
            IRomObject current = fCorrelations.TryToGetObjectWithId(objectId);
            for (int depth = 0; current != null && depth < 8; depth++)
            {
                if (current is Floor)
                    return current.StandardROMObjectProperties.ObjectId;
                current = fCorrelations.TryToGetObjectWithId(current.StandardROMObjectProperties.ParentId);
            }
            return 0;
        }
        #endregion
    }
}
