using System;
using System.Threading;
using System.Threading.Tasks;

namespace TaldeTo
{
    /// <summary>Run an asynchronous task and wait until it is complete</summary>
    /// <see cref="https://stackoverflow.com/a/39457352"/>
    /// <see cref="https://stackoverflow.com/a/23115215"/>
    public static class AsyncTask
    {
        /// <summary>
        /// Tasks run on the default thread-pool scheduler, not on the caller's synchronization
        /// context.
        /// </summary>
        private static readonly TaskFactory TaskFactoryInstance = new TaskFactory (CancellationToken.None,
                                        TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);
        /// <summary>
        /// Starting the async method on the thread pool and blocking on the unwrapped task keeps
        /// its continuations off the caller's context, so a blocking call from a UI or ASP.NET
        /// thread does not wait on itself. GetResult rethrows the original exception instead of an
        /// AggregateException.
        /// </summary>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func) =>
            TaskFactoryInstance.StartNew<Task<TResult>> (func).Unwrap().GetAwaiter().GetResult();
        public static void     RunSync         (Func<Task>        func) =>
            TaskFactoryInstance.StartNew<Task>          (func).Unwrap().GetAwaiter().GetResult();
    }

    public class cConvenienceFeeSettings
    {
        private const string NO = "N";
        public string CreditCard    = NO;
        public string ElectronicCheck    = NO;
        public string PaperCheck    = NO;
        public string PINDebit         = NO;
        public string Gift            = NO;
        public string Cash            = NO;
        public string Crypto          = NO;

        public cConvenienceFeeSettings(string settings = "") { Update_Flags(settings); }

        //Information about which payment types allow convenience fees is stored in a 6 or 7 character string.
        //In order from left to right, each character maps to one flag:
        //
        //0.   Credit Card
        //1.   Electronic Check
        //2.   Paper Check
        //3.   PIN Debit
        //4.   Gift Card
        //5.   Cash
        //6.   Crypto
        //
        //To convert the 6 (or 7) character string to usable information, this method will return the seven flags from the string.
        //The 'N' character indicates a fee will not be allowed.
        //The 7th character is optional.
        public void Update_Flags(string settings)
        {
            // A null, empty or too-short string resets every flag to N, so a partial string never
            // leaves earlier values in place.
            if (string.IsNullOrEmpty(settings) || settings.Length < 6)
            {
                CreditCard = ElectronicCheck = PaperCheck = PINDebit = Gift = Cash = Crypto = NO;
                return;
            }
            // Characters are copied as they stand without checking them; only N is defined by this
            // class, and any other character is stored as is.
            CreditCard    = settings[0].ToString();
            ElectronicCheck    = settings[1].ToString();
            PaperCheck    = settings[2].ToString();
            PINDebit         = settings[3].ToString();
            Gift            = settings[4].ToString();
            Cash            = settings[5].ToString();
            // A 6-character string leaves Crypto at N; characters past the seventh are ignored.
            // For example "YNNNNN" gives CreditCard Y and the rest N.
            Crypto          = settings.Length == 6 ? NO : settings[6].ToString();
        }
    }
}
