// Stand-in for the maker's SupergeoUtility key/value pair (not served by any registry).
namespace SupergeoUtility.Utility
{
    public class clsKeyValue
    {
        public string strKey { get; set; }
        public object objValue { get; set; }
    }
}
