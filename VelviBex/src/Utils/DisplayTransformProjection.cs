using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace VelviBex.Utils
{

    public class DisplayTransformProjection
        : INotifyPropertyChanged
    {
        /// <summary>
        /// Logical units are multiplied by this factor to get screen scale; at Scale 2.0 the real
        /// scale is 0.25.
        /// </summary>
        private const double InternalBaseScale = 0.125;
        /// <summary>
        /// Drawing size at Scale 1.0; RealDrawingSize is always Scale times this, for example 2.0
        /// gives 6400.
        /// </summary>
        private const double BaseDrawingSize = 3200;

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }


        /// <summary>
        /// Warns the developer if this object does not have
        /// a public property with the specified name. This 
        /// method does not exist in a Release build.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // If you raise PropertyChanged and do not specify a property name,
            // all properties on the object are considered to be changed by the binding system.
            if (!string.IsNullOrEmpty(propertyName))
            {
                // Verify that the property name matches a real,  
                // public, instance property on this object.
                if (TypeDescriptor.GetProperties(this)[propertyName] == null)
                {
                    string msg = "Invalid property name: " + propertyName;

                    // ThrowOnInvalidPropertyName defaults to false, so an unknown name is detected
                    // but ignored unless a subclass returns true.
                    if (ThrowOnInvalidPropertyName) throw new System.Exception(msg);
                }
            }
        }

        /// <summary>
        /// Returns whether an exception is thrown
        /// when an invalid property name is passed to the VerifyPropertyName method.
        /// The default value is false, but subclasses used by unit tests might 
        /// override this property's getter to return true.
        /// </summary>

        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }
        #endregion

        private double fRealDrawingSize = BaseDrawingSize;


        /// <summary>
        /// Constructor.
        /// </summary>
        public DisplayTransformProjection()
        {
            // Sets fScale from its default of zero, which also recomputes RealDrawingSize and
            // raises PropertyChanged.
            Scale = 1.0f;
        }

        /// <summary>
        /// Clears this projection instance.
        /// </summary>
        public void Clear()
        {
            Scale = 1.0f;
        }

        private double fScale;
        public double Scale
        {
            get
            {
                return (fScale);
            }
            set
            {
                // Skipping equal values avoids recomputing the size and raising PropertyChanged
                // needlessly.
                if (fScale == value)
                    return;

                fScale = value;

                // The drawing size is recomputed before notifying, so listeners reading
                // RealDrawingSize see the new value.
                UpdateRealDrawingSize();

                OnPropertyChanged("Scale");
            }
        }

        public double AsConstBaseScale
        {
            get
            {
                return (InternalBaseScale);
            }
        }

        public double AsRealScale
        {
            get
            {
                return (Scale * InternalBaseScale);
            }
        }

        public double AsRealInversedScale
        {
            get
            {
                // At a Scale of zero AsRealScale is zero and this returns positive infinity.
                return (1.0 / AsRealScale);
            }
        }

        public Point TransformByRealScale(Point input)
        {
            var transform = new ScaleTransform(AsRealScale, AsRealScale);

            return (transform.Transform(input));
        }

        public Point TransformByRealInversedScale(Point input)
        {
            // Undoes TransformByRealScale: at Scale 1.0 a point (8, 16) becomes (64, 128).
            var transform = new ScaleTransform(AsRealInversedScale, AsRealInversedScale);

            return (transform.Transform(input));
        }

        private void UpdateRealDrawingSize()
        {
            RealDrawingSize = Scale * BaseDrawingSize;
        }

        public double RealDrawingSize
        {
            get
            {
                return (fRealDrawingSize);
            }
            set
            {
                // No change notification is raised for this property; only Scale notifies.
                if (fRealDrawingSize == value)
                    return;

                fRealDrawingSize = value;
            }
        }

    }
}
