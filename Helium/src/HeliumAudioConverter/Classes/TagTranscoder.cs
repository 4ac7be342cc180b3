/*
 * Copies the tags of one existing audio file onto another by way of temporary tag files. The
 * source is loaded, its active tags copied into ID3v2, gain tags optionally removed, and the ID3v2
 * and ID3v1 caches saved to GUID-named files under HacGlobal's temp path. The same object then
 * loads the destination and writes those files into it, after which the temporary files are
 * deleted.
 */
using HeliumAudioConverter.Helpers;
using ZalreLia;
using System.IO;

namespace HeliumAudioConverter.Classes
{
    public static class TagTranscoder
    {
        public static void TranscodeTags(string source, string dest, bool deleteGain = false, bool deleteGainTagsFromSource = false, bool copyOriginalFields = false)
        {
            bool fileExists = File.Exists(source);
            if (!fileExists)
            {
                return;
            }
            fileExists = File.Exists(dest);
            if (!fileExists)
            {
                return;
            }

            // Copy existing tags
            IMAudioFile srcFile = GeneralAppHelpers.AudioFileFactory.GetInstance();
            srcFile.LoadFile(source);
#pragma warning disable CS0618 // Type or member is obsolete
            srcFile.CopyActiveTagTypeToId3V2();

            if (deleteGain == true)
            {
                srcFile.DeleteGainID3v2Tags();
            }
            if (deleteGainTagsFromSource == true)
            {
                srcFile.DeleteAllGainTags();
            }

            string tempPath = HacGlobal.Instance.TempPath;
            System.Guid guid = System.Guid.NewGuid();
            // Joined by plain concatenation, so TempPath must already end with a separator; the
            // new GUID keeps concurrent calls from sharing files.
            string id32TempPath = $"{tempPath}{guid}.id32";
            string id31TempPath = $"{tempPath}{guid}.id31";
            string apeTempPath = $"{tempPath}{guid}.ape";

            srcFile.SaveId3V2CacheAsFile(id32TempPath);
            srcFile.SaveId3V1CacheAsFile(id31TempPath, true);

            #region process dest file
            srcFile.LoadFile(dest);
            // Any write error is swallowed, so the temporary files below are still deleted.
            try
            {
                srcFile.WriteTagsToFile(dest, id32TempPath, id31TempPath, string.Empty, copyOriginalFields);
            }
            catch { }
            #endregion

            File.Delete(id32TempPath);
            File.Delete(id31TempPath);
            File.Delete(apeTempPath);
#pragma warning restore CS0618 // Type or member is obsolete
        }
    }
}
