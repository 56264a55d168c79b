using System.Drawing;

namespace Autodesk.Map.IM.ImageResources.Desktop
{
    /// <summary>
    /// Gives the pictures of the resource set by their names.
    /// </summary>
    public class Images : ResourceBase
    {
        /// <summary>
        /// Gets the picture stored under the name of the given member, in the current <see cref="ResourceBase.Culture"/>.
        /// </summary>
        /// <param name="name">The picture's name.</param>
        /// <returns>The picture.</returns>
        public static Image GetImage(ImageNames name)
        {
            return (Image)ResourceBase.ResourceManager.GetObject(name.ToString(), ResourceBase.Culture);
        }
    }
}
