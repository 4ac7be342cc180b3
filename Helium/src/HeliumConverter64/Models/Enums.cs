/*
 * Options for saved window state and for handling output-file name conflicts.
 */
namespace HeliumConverter64.Models;

public enum WindowState
{
    Normal = 0,
    Maximized
}

public enum ConvertConflictMode
{
    Overwrite = 0,
    Skip = 1,
    AppendNumber = 2
}
