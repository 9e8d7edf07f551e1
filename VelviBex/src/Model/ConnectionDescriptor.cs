using System.Collections.Generic;

namespace VelviBex.Model
{
    /// <summary>
    /// Klass za informaciq za edno konkretno navyrzvane
    /// </summary>
   public class ConnectionDescriptor
    {
        /// <summary>
        /// Spisyk s navyrzvaniqta ot grid-a kam matricata
        /// </summary>
        List<MemCellsConnection> outputToInputConnections;
        public List<MemCellsConnection> OutputToInputConnections
        {
            get
            {
                return outputToInputConnections;
            }
            set
            {
                outputToInputConnections = value;
            }
        }

        /// <summary>
        /// Spisyk s navyrzvaniqta ot matricata kum grid-a
        /// </summary>
        List<MemCellsConnection> inputToOutputConnections;
        public List<MemCellsConnection> InputToOutputConnections
        {
            get
            {
                return inputToOutputConnections;
            }
            set
            {
                inputToOutputConnections = value;
            }
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ConnectionDescriptor()
        {
            OutputToInputConnections = new List<MemCellsConnection>();
            InputToOutputConnections = new List<MemCellsConnection>();
        }
        /// <summary>
        /// Clears all connections
        /// </summary>
        public void Clear()
        {
            // Both lists must be non-null here; unlike AllConnections, Clear does not check for
            // null.
            OutputToInputConnections.Clear();
            InputToOutputConnections.Clear();
        }

        /// <summary>
        /// Returns a list with all connections from both sides
        /// </summary>
        public List<MemCellsConnection> AllConnections
        {
            get
            {
                // Builds a new list on each call, with output-to-input entries first and then
                // input-to-output. Changing the returned list leaves both source lists as they
                // are, and an entry held in both lists appears twice.
                List<MemCellsConnection> allConnections = new List<MemCellsConnection>();
                // The setters accept null, so either side may be missing; a null side contributes
                // nothing.
                if (OutputToInputConnections != null)
                {
                    foreach (MemCellsConnection conn in OutputToInputConnections)
                    {
                        allConnections.Add(conn);
                    }
                }

                if (InputToOutputConnections != null)
                {
                    foreach (MemCellsConnection conn in InputToOutputConnections)
                    {
                        allConnections.Add(conn);
                    }
                }
                return allConnections;
            }
        }




    } //EOF ConnectionDescriptor
}
