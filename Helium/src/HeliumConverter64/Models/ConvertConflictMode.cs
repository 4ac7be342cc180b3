/*
 * Three conflict-handling options; Overwrite, being first, is the default value.
 */
namespace HeliumConverter64.Models
{
    public enum ConvertConflictMode
    {
        Overwrite,
        Skip,
        AppendNumber
    }
}
