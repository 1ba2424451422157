using System;
using GetKeyDotNet;

namespace GetKeyDotNetExample
{
    /// <summary>
    /// Saves a licence for a product ID, loads it back and prints it, then prints the months left
    /// before the serial's expiry (its fourth part, YYYYMM).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: GetKeyDotNetExample PRODUCT_ID CPU_ID SERIAL CODEWORD");
                return 2;
            }

            var saved = new LicenseConfig(args[0]) { CpuID = args[1], Serial = args[2], Codeword = args[3] };
            saved.Save();

            var loaded = new LicenseConfig(args[0]);
            loaded.Load();
            Console.WriteLine($"Licence {args[0]}: CpuID={loaded.CpuID}, Serial={loaded.Serial}, Codeword={loaded.Codeword}");

            try
            {
                int months = new SerialNoInfo(loaded.Serial).GetRemainingMonthsBeforeExpirationDate();
                Console.WriteLine($"Months before expiry: {months}");
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"{ex.Message} {ex.InnerException?.Message}");
                return 1;
            }
        }
    }
}
