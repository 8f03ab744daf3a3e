namespace DALBERA.Models
{
    /// <summary>
    /// The JSON answer of the map page's actions.
    /// </summary>
    public class FlagValue
    {
        public bool ProcessFlag { get; set; }
        public string ProcessMessage { get; set; }
    }
}
