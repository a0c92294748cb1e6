using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;

namespace SelnoNia.Util
{
    static public class StatUtil
    {
        static public List<string> MRISStates=new List<string>{"MD","VA","WA","DC","PA","DE","WV"};
        static public string MRIS_DS_ID = "677";
        /// <summary>
        /// Sums the int hash codes of the whole string and of its two halves in long arithmetic, so
        /// the sum never wraps. A null input throws, and an empty string hashes without error.
        /// </summary>
        static public long GetHashCodeInt64(string input)
        {
            var p1 = input.Substring(0, input.Length / 2);
            var p2=input.Substring(input.Length / 2);
            return (long)input.GetHashCode()+p1.GetHashCode()+p2.GetHashCode();
        }
    }
    
}
