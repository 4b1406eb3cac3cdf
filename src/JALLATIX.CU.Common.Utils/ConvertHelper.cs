namespace JALLATIX.CU.Common.Utils
{
    public static class ConvertHelper
    {
        /// <summary>
        /// The number in the text, or 0 when it holds none.
        /// </summary>
        public static int ToInt(string value)
        {
            int result;
            return int.TryParse(value, out result) ? result : 0;
        }
    }
}
