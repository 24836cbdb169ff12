/*
 * Holds the choices the user last left the controls on, as settable properties, each starting from
 * its own default value.
 */
namespace Twins.Core;

/// <summary>What the user last left the controls on.</summary>
public sealed class Settings
{
    /// <summary>
    /// Both lists start empty rather than null, so callers can add to them or loop over them
    /// straight away.
    /// </summary>
    public List<string> Roots { get; set; } = [];
    public List<string> Exclude { get; set; } = [];
    public int Type { get; set; } = -1;
    public double MinSizeMb { get; set; } = 1;
    public bool Similar { get; set; }
    public int SimilarityPct { get; set; } = 90;
    public int Rules { get; set; }
    public string PreferredFolder { get; set; } = "";
    public string MoveFolder { get; set; } = "";
    public bool VerifyBytes { get; set; } = true;
    public string Theme { get; set; } = "system";
}
