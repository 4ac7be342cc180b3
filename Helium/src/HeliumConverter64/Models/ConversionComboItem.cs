/*
 * One entry of the output-format list on the main window: the format and its name.
 */
using Helium.Abstractions.Types;

namespace HeliumConverter64.Models;

public class ConversionComboItem
{
    public ConversionComboItem(ConversionModes mode, string name)
    {
        Mode = mode;
        Name = name;
    }

    public ConversionModes Mode { get; }

    public string Name { get; }

    /// <summary>
    /// The list shows the name.
    /// </summary>
    public override string ToString() => Name;
}
