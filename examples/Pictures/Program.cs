using System;
using System.Drawing;
using Autodesk.Map.IM.ImageResources.Desktop;

namespace Pictures
{
    /// <summary>
    /// Prints the size of each picture named on the command line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Turns on log4net's console output, then prints NAME: WIDTHxHEIGHT for each name given.
        /// </summary>
        /// <param name="args">Members of <see cref="ImageNames"/>.</param>
        public static void Main(string[] args)
        {
            log4net.Config.BasicConfigurator.Configure();
            foreach (string name in args)
            {
                Image image = Images.GetImage((ImageNames)Enum.Parse(typeof(ImageNames), name));
                Console.WriteLine("{0}: {1}x{2}", name, image.Width, image.Height);
            }
        }
    }
}
