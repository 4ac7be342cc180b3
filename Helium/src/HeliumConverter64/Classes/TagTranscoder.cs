/*
 * Copies tags from a converted file's source onto its destination. One audio-file instance loads
 * the source, optionally drops gain tags, saves its ID3v2 and ID3v1 caches to temporary files,
 * then loads the destination and writes those caches into it. The temporary files are always
 * deleted afterwards.
 */
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Helpers;
using ZalreLia.Helpers;

namespace HeliumConverter64.Classes;

public static class TagTranscoder
{
    public static void TranscodeTags(string source, string dest, bool deleteGain = false,
        bool deleteGainTagsFromSource = false, bool copyOriginalFields = false)
    {
        // A missing source or destination ends the call silently, with nothing logged.
        if (!File.Exists(source))
            return;

        if (!File.Exists(dest))
            return;

        var taglibSourceFile = GeneralAppHelpers.AudioFileFactory.GetInstance(false);
        taglibSourceFile.LoadFile(source, false);
        taglibSourceFile.CopyActiveTagTypeToId3V2();

        var tempPath = HacGlobal.Instance.TempPath;
        var guid = Guid.NewGuid();
        // No separator is added, so with a TempPath of "C:\tmp\" the file is "C:\tmp\<guid>.id32".
        // TempPath must end with a separator for the file to land inside it. The shared GUID ties
        // the three names to this one call.
        var id32TempPath = $"{tempPath}{guid}.id32";
        var id31TempPath = $"{tempPath}{guid}.id31";
        var apeTempPath = $"{tempPath}{guid}.ape2";

        // Both deletions happen before the caches are saved, so they decide which gain tags reach
        // the destination.
        if (deleteGain)
            taglibSourceFile.DeleteGainId3V2Tags();

        if (deleteGainTagsFromSource)
            taglibSourceFile.DeleteAllGainTags();

        try
        {
            taglibSourceFile.SaveId3V2CacheAsFile(id32TempPath, false);
            taglibSourceFile.SaveId3V1CacheAsFile(id31TempPath, true);
            // Loading the destination into the same instance must come after both caches are
            // saved.
            taglibSourceFile.LoadFile(dest, false);
            try
            {
                taglibSourceFile.WriteTagsToFile(dest, id32TempPath, id31TempPath, string.Empty,
                    copyOriginalFields);
            }
            catch (IOException ex)
            {
                ServiceLocator.Log.Warning($"Error saving tags to file: {dest}, {ex.Message}");
            }
        }
        catch (IOException ex)
        {
            ServiceLocator.Log.Warning($"Error writing tag cache for: {source}, {ex.Message}");
        }
        finally
        {
            if (File.Exists(id32TempPath))
                File.Delete(id32TempPath);

            if (File.Exists(id31TempPath))
                File.Delete(id31TempPath);
            
            if (File.Exists(apeTempPath))
                File.Delete(apeTempPath);
        }
    }
}
