using System.IO;
using Android.App;

namespace Pelnerex.Helpers
{
    public class FileAccessHelper
    {
        // Fichier dans le dossier privé de l'application
        public static string GetLocalFilePath(string filename)
        {
            // If filename is rooted, Path.Combine returns it unchanged, without the private
            // folder.
            return Path.Combine(Application.Context.FilesDir.AbsolutePath, filename);
        }
    }
}
