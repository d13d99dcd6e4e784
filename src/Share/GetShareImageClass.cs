/*
 * Renders the share image into a new temporary file and returns that path, reusing one static
 * renderer across calls.
 */
using System.IO;

namespace DAXDesktopUI.Share
{
    public class GetShareImageClass
    {
        private static Controls.CreateGEQImage image;
        internal static string GetShareImagePath(string userName)
        {
            var tempPath = Path.GetTempFileName();
            if (image is null)
                            {
                    image = new Controls.CreateGEQImage();
            }
            image.ProfileName = userName;
            image.CreateImage(tempPath);
            return tempPath;
        }
    }
}
