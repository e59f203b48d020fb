using Newtonsoft.Json;

namespace SolleRa.Config.JSON;

/// <summary>
/// Settings read from the JSON file at ConfigPath into the subclass's public properties.
/// </summary>
public abstract class BaseConfig
{
    public abstract string ConfigPath { get; set; }

    /// <summary>
    /// Reads the file at ConfigPath; a missing file throws FileNotFoundException.
    /// </summary>
    public void Load()
    {
        JsonConvert.PopulateObject(File.ReadAllText(ConfigPath), this);
    }
}
