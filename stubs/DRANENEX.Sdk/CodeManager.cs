// Stand-in for the outside SDK's QR-code decoder: reads the code after the scanned URL's
// last "?"; 17 digits and 5 letters or digits decode to digits 2 to 17.
using System.Text.RegularExpressions;

namespace DRANENEX.Code2D
{
    public class DecodeEntity
    {
        public string Digit { get; set; }
    }

    public class DecodeResult
    {
        public bool Success { get; set; }
        public DecodeEntity DecodeEntity { get; set; }
        public string ErrorMsg { get; set; }
    }

    public static class CodeManager
    {
        private static readonly Regex scannedCode = new Regex(@"^\d{17}[A-Za-z0-9]{5}$");

        public static DecodeResult CreateGetDecoder(string url)
        {
            string code = url.Substring(url.LastIndexOf('?') + 1);
            if (!scannedCode.IsMatch(code))
            {
                return new DecodeResult { ErrorMsg = "not a scanned code: " + code };
            }
            return new DecodeResult { Success = true, DecodeEntity = new DecodeEntity { Digit = code.Substring(1, 16) } };
        }
    }
}
