/*
 * Describes how one sub-element is placed inside a larger element. It keeps the placement data:
 * library path, name, tooltip, type, memory cell, alignment and visibility flags. It loads the
 * sub-element's `VSEProperties` from that library path only when first needed and then caches
 * them. `InjectRootResourceDescriptor` must run before anything reads `VSE`, which includes
 * `CreateDisplayOnlyVSE`, `FixBoundingRect` and the clone method. The fields marked
 * `NonSerialized` are skipped by binary serialization, so after `BinaryFormatter` restores an
 * object they keep their type defaults and not the constructor's values.
 */
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Utils.Localisation;
using System.Runtime.Serialization;
using Utils.Extensions;
using Utils.IO;
using WELLERO.VectorSubElements;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.DisplayOnly;
using System;
using System.Xml.Linq;
using System.Windows.Controls;
using WELLERO.Visuals;
using System.Windows.Media.Animation;



namespace WELLERO.Model
{
    [Serializable]
    public class VSEInVEProperties
    {
        /// <summary>
        /// One static serializer is shared by every instance. The `VSE` getter uses it whenever
        /// `IsBinarySerialized` is false.
        /// </summary>
        private static readonly XmlSerializer iVSEPropertiesXMLSerializer = new XmlSerializer(typeof(VSEProperties));
        [NonSerialized]
        private ResourceDescriptor fRootResourceDescriptor;
        [NonSerialized]
        private bool fIsBinarySerialized = false;

        [NonSerialized]
        private VSEProperties fVSE;
        [NonSerialized]
        private int fID;


        [NonSerialized]
        private Rect fFixedBoundingRect;

        [NonSerialized]
        private bool fIsOnUserView = false;

        [NonSerialized]
        private bool fAreInputsVisible = true;
        [NonSerialized]
        private bool fAreOutputsVisible = true;



        /// <summary>
        /// Starts `ToolTip` as a new `XmlLocalString` so that copying it into display elements
        /// never copies a null set here. Both visibility flags start true.
        /// </summary>
        public VSEInVEProperties()
        { 
            ToolTip = new XmlLocalString();
            IsOnUserView = false;
            AreInputsVisible = true;
            AreOutputsVisible = true;
        }


        /// <summary>
        /// Clears the cached properties and drops the reference to them. The next read of `VSE`
        /// reloads them from the resource, so the root descriptor must still be set then.
        /// </summary>
        public void Clear()
        {
            if (fVSE != null)
                fVSE.Clear();
            fVSE = null;
        }

        


        /// <summary>
        /// Copies every placement property. It deep-clones the loaded `VSE` only if it has been
        /// loaded, and otherwise leaves it for the clone to load lazily. It also re-roots the
        /// descriptor, which requires `InjectRootResourceDescriptor` to have been called first.
        /// </summary>
        public VSEInVEProperties CloneAsVSEInVEProperties()
        {
            return new VSEInVEProperties() 
            {
                VisualsInVSELibRelativePath = VisualsInVSELibRelativePath,
                Name = Name,
                ToolTip = ToolTip, 
                Type = Type,
                MemCellId = MemCellId,
                Alignment = Alignment,
                fVSE = fVSE != null ? fVSE.CloneAsVSEProperties() : null, //harmless for fVSE to be null
                RootResourceDescriptor = RootResourceDescriptor.RootClone(RootResourceDescriptor.Path),
                IsBinarySerialized = IsBinarySerialized,
                ID = ID,
                IsOnUserView = IsOnUserView,
                AreInputsVisible = AreInputsVisible,
                AreOutputsVisible = AreOutputsVisible,
            };
        }

        /// <summary>
        /// Stores a root clone of the given descriptor at that descriptor's own path. `VSE` later
        /// resolves `VisualsInVSELibRelativePath` against this root.
        /// </summary>
        public void InjectRootResourceDescriptor(ResourceDescriptor rootResDes)
        {
            RootResourceDescriptor = rootResDes.RootClone(rootResDes.Path);
        }

        private ResourceDescriptor RootResourceDescriptor
        {
            get { return fRootResourceDescriptor; }
            set { fRootResourceDescriptor = value; }
        }

        public string VisualsInVSELibRelativePath { get; set; }
        public string Name { get; set; }
        public XmlLocalString ToolTip { get; set; }
        public VectorSubElementType Type { get; set; }
        public int? MemCellId { get; set; }
        public VectorSubElementAlignment Alignment { get; set; }


        public bool IsBinarySerialized
        {
            get { return fIsBinarySerialized; }
            set
            {
                if (fIsBinarySerialized == value)
                    return;
                fIsBinarySerialized = value;
            }
        }

        /// <summary>
        /// `XmlIgnore` keeps the loaded sub-element out of XML output, so only the path to it is
        /// stored. The getter loads the data on first access and returns the cached instance after
        /// that.
        /// </summary>
        [XmlIgnore]
        public VSEProperties VSE
        {
            get
            {
                if (fVSE == null)
                {
                    XmlSerializer xser = iVSEPropertiesXMLSerializer;
                    if (RootResourceDescriptor == null)
                        throw new Exception("RootResourceDescriptor must be injected by InjectRootResourceDescriptor before calling this property.");
                    // Resolves the relative library path against the injected root. The stream is
                    // disposed as soon as deserialization finishes.
                    using (Stream stream = RootResourceDescriptor.RootClone(VisualsInVSELibRelativePath).GetStream())
                    {
                        if (IsBinarySerialized)
                        {
                            // The library binder decides which types the binary stream is allowed
                            // to map to.
                            IFormatter formatter = new BinaryFormatter() { Binder = VEProperties.LibraryBinder };
                            fVSE = (VSEProperties)formatter.Deserialize(stream);
                        }
                        else
                        {
                            fVSE = (VSEProperties)xser.Deserialize(stream);
                        }
                    }

                    // A deserializer that yields null is treated as a malformed file, and the
                    // exception names the path that failed.
                    if (fVSE == null)
                    {
                        String errorString = "VSEInVEProperties.VSE: invalid xml data file - '" + VisualsInVSELibRelativePath+"'";
                        throw new Exception(errorString);
                    }

                    // Applies the root's shared properties to each visual. This happens only on a
                    // fresh load, because cached data skips this whole block.
                    foreach (PropertiesOfVisual vse in fVSE.Properties)
                    {
                        vse.ApplySharedProperties(RootResourceDescriptor);
                    }
                }


                return fVSE;
            }
        }


        /// <summary>
        /// `XmlIgnore`, together with the `NonSerialized` backing field, means the ID survives
        /// neither kind of serialization.
        /// </summary>
        [XmlIgnore]
        public int ID
        {
            get { return fID; }
            set
            { fID = value; }
        }

        /// <summary>
        /// Bounding box of visual before any variations on graph (mirror, rotation, position Offset)
        /// </summary>
        public Rect FixedBoundingRect
        {
            get { return fFixedBoundingRect; }
        }


        /// <summary>
        /// Reading `VSE` here may trigger the lazy load. The element gets one `DisplayOnlyVisual`
        /// for each properties entry, in list order, and then copies the placement values.
        /// </summary>
        public DisplayOnlyVectorSubElement CreateDisplayOnlyVSE(System.Windows.Media.Visual parent, double scale)
        {
            DisplayOnlyVectorSubElement elem = new DisplayOnlyVectorSubElement(parent);

            foreach (PropertiesOfVisual pv in VSE.Properties)
                elem.Add(pv.CreateVisual<DisplayOnlyVisual>());

            elem.ID = ID;
            elem.Name = Name;
            elem.Type = Type;
            elem.Scale = scale;
            elem.ToolTip = ToolTip;
            elem.MemCellId = MemCellId;

            return elem;
        }

        public DisplayOnlyVectorSubElement CreateDisplayOnlyVSEWithNewID(System.Windows.Media.Visual parent, double scale)
        {
            DisplayOnlyVectorSubElement res = CreateDisplayOnlyVSE(parent, scale);
            // Replaces the copied ID with the hash code of the newly built element.
            res.ID = res.GetHashCode();
            return res;
        }


        /// <summary>
        /// Each call starts again from `VSE.BoundingRect`, so repeated calls never stack their
        /// effects. The rect is translated, then rotated, then mirrored, and `TransformBounds`
        /// returns the axis-aligned box of the result. Example: a rect (0,0,10,20) with offset
        /// (5,5) and a 90° turn is centred at (10,15) after the move. Its corners rotate out to x
        /// 0..20 and y 10..20, giving (0,10,20,10), and mirroring about that same centre leaves
        /// these bounds unchanged.
        /// </summary>
        public void FixBoundingRect(double offsetX, double offsetY, double rotateAngle, MirrorType mirror)
        {
            fFixedBoundingRect = VSE.BoundingRect;

            // Adding the offset to the original centre gives the centre after translation, so
            // rotation and mirroring both pivot on the moved box.
            double cnrX = fFixedBoundingRect.GetCenterPoint().X + offsetX;
            double cnrY = fFixedBoundingRect.GetCenterPoint().Y + offsetY;

            TranslateTransform moveTr = new TranslateTransform(offsetX, offsetY);
            RotateTransform rotTr = new RotateTransform(rotateAngle, cnrX, cnrY);

            double scaleX = 1;
            double scaleY = 1;
            // `None` and any unlisted value leave both scales at 1, meaning no mirroring.
            switch (mirror)
            {
                case MirrorType.None:
                    break;
                case MirrorType.LeftToRight:
                    scaleX *= -1;
                    break;
                case MirrorType.TopToBottom:
                    scaleY *= -1;
                    break;
                case MirrorType.Both:
                    scaleX *= -1;
                    scaleY *= -1;
                    break;
                default:
                    break;
            }
            ScaleTransform scaleTr = new ScaleTransform(scaleX, scaleY, cnrX, cnrY);

            TransformGroup tg = new TransformGroup();
            tg.Children.Add(moveTr);
            tg.Children.Add(rotTr);
            tg.Children.Add(scaleTr);

            fFixedBoundingRect = tg.TransformBounds(fFixedBoundingRect);
            
        }

        

        public bool IsOnUserView
        {
            get { return fIsOnUserView; }
            set { fIsOnUserView = value; }
        }
        public bool AreInputsVisible
        {
            get { return fAreInputsVisible; }
            set { fAreInputsVisible = value; }
        }
        public bool AreOutputsVisible
        {
            get { return fAreOutputsVisible; }
            set { fAreOutputsVisible = value; }
        }

        /// <summary>
        /// The preset's entry for this `Name` is checked first, then the type-specific flag, then
        /// the user-view rule. Example: an `Input` whose `AreInputsVisible` is false is hidden even
        /// when the preset marks it visible.
        /// </summary>
        public bool ActualIsVisible(Preset preset)
        {
            PresetVSEChanges presetChanges = preset.GetChangeFor(Name);

            if (!presetChanges.IsVisible)
                return false;

            if (Type == VectorSubElementType.Input && !AreInputsVisible)
                return false;
            if (Type == VectorSubElementType.Output && !AreOutputsVisible)
                return false;


            // Hides the sub-element only when the preset hides it on the user view and this
            // placement is actually on the user view.
            if (presetChanges.IsHiddenOnUserView && IsOnUserView)
                return false;

            return true;
        }
    }

}
