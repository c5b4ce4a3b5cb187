/*
 * A plain pair of strings, Key and Value, with no behaviour.
 */
namespace RennoTra.Common.Models
{
    public class KeyValueModel
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
