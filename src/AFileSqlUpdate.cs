using System;

namespace LiveUpdate
{    
    /// <summary>
    /// Base for one SQL update script; instances sort by Version so scripts run in ascending order.
    /// </summary>
    public abstract class AFileSqlUpdate:IComparable<AFileSqlUpdate>
    {
        private int _Version = 0;
        private String _NameFile = "";
        private String _FullPath = "";

        public int Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public String NameFile
        {
            get { return _NameFile; }
            set { _NameFile = value; }
        }

        public String FullPath
        {
            get { return _FullPath; }
            set { _FullPath = value; }
        }

        /// <summary>
        /// Applies this script; totalScript is the number of scripts in the batch and is passed
        /// into progress events. Returns false on failure.
        /// </summary>
        public abstract bool ActualizarBD(int totalScript);

        // --------------------------------------------------------------
        // Event declaration
        // --------------------------------------------------------------

        /// <summary>
        /// Tells clients how far the execution of the script has progressed
        /// </summary>
        public event CopyProgressEventHandler GenerateProgress;
        public delegate void CopyProgressEventHandler(object sender, GenerateProgressEventArgs e);

        /// <summary>
        /// This is called when we need to raise the percent complete event.
        /// </summary>
        /// <param name="e"></param>
        public void InvokeGenerateProgress(GenerateProgressEventArgs e)
        {
            // Null when no client subscribed, so raising is skipped.
            if (GenerateProgress != null)
            {                
                GenerateProgress(this, e);
            }
        }      

        /// <summary>
        /// Negative, zero or positive as this Version is lower than, equal to or higher than the
        /// other; List.Sort relies on it.
        /// </summary>
        public int CompareTo(AFileSqlUpdate other)
        {
            return (this._Version - other.Version);
        }
    }
}
