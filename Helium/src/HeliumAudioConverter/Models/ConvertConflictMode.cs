/*
 * Three choices named for a convert conflict: overwrite, skip or append a number.
 */
namespace HeliumAudioConverter.Models
{
    public enum ConvertConflictMode
    {
        Overwrite,
        Skip,
        AppendNumber
    }
}
