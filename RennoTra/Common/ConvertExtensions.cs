namespace RennoTra.Common
{
    /// <summary>
    /// AppCommon's conversions in the form of extension methods.
    /// </summary>
    public static class ConvertExtensions
    {
        public static double ToDouble(this object value)
        {
            return AppCommon.ToDouble(value);
        }

        public static int ToInt32(this object value)
        {
            return AppCommon.ToInt32(value);
        }
    }
}
