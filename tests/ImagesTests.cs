using System;
using Autodesk.Map.IM.ImageResources.Desktop;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests of the picture library.
    /// </summary>
    public class ImagesTests
    {
        /// <summary>
        /// Every name gives a picture.
        /// </summary>
        [Fact]
        public void GetImage_GivesAPictureForEveryName()
        {
            foreach (ImageNames name in Enum.GetValues(typeof(ImageNames)))
            {
                Assert.NotNull(Images.GetImage(name));
            }
        }
    }
}
