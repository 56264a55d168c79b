using System;

namespace Autodesk.Map.IM.ImageResources.Desktop
{
    /// <summary>
    /// The base resource class.
    /// </summary>
    public class ResourceBase
    {

		/// <summary>
		/// Returns the cached ResourceManager instance used by this class.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;
		private static readonly object lockObject;

        /// <summary>
        /// Log instance
        /// </summary>
        protected static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ResourceBase));

        /// <summary>
        /// Represent the Pics folder path.
        /// </summary>
        protected static readonly string picFolderPath;

        /// <summary>
        /// Runs once before first use of ResourceBase; the folder path and lock object are fixed
        /// for the process after this.
        /// </summary>
        static ResourceBase()
        {
            // CodeBase is a file URI, so it goes through Uri.LocalPath to get a plain file system
            // path before taking the directory.
            var root = System.IO.Path.GetDirectoryName(new Uri(typeof(Images).Assembly.CodeBase).LocalPath);
            // The Pics folder sits one level above the assembly's folder; the ".." segment is kept
            // as is, not normalised.
            ResourceBase.picFolderPath = System.IO.Path.Combine(root, @"..\Pics");
            ResourceBase.logger.InfoFormat("Picture folder : {0}", ResourceBase.picFolderPath);

            lockObject = new object();
        }


		/// <summary>
		/// Returns the cached ResourceManager instance used by this class.
		/// </summary>
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
                // Creation happens under the lock so concurrent first callers share one
                // ResourceManager.
                lock (lockObject)
                {
                    if (object.ReferenceEquals(resourceMan, null))
                    {
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Autodesk.Map.IM.ImageResources.ResourceDesktop", typeof(ResourceBase).Assembly);
                        // IgnoreCase is set before publishing so every caller sees
                        // case-insensitive lookups.
                        temp.IgnoreCase = true;
                        resourceMan = temp;
                    }
                }
				return resourceMan;
			}
		}
		
		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		public static global::System.Globalization.CultureInfo Culture
		{
			get;
            set;
		}

    }
}
