/*
 * Command-line driver that points a KNmUnemp at HOST and PORT, logs in as USER with PASSWORD,
 * prints the login result and the server date, then sends METHOD and any PARAMETERs through
 * Generic when they are given. The finally block disposes the object even when a call throws.
 */
using System;
using System.Linq;
using KNmUnempBD;

namespace Example
{
    /// <summary>
    /// Does the COM host's part: Example HOST PORT USER PASSWORD [METHOD [PARAMETER ...]]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            IKNmUnemp unemp = new KNmUnemp();
            try
            {
                unemp.Set_Appserver(args[0], args[1]);
                object data;
                string error;
                int code = unemp.ProgramLogin(new object[] { args[2], args[3] }, out data, out error);
                Console.WriteLine("ProgramLogin: " + code + " " + Show(data) + " " + error);
                // A nonzero login code ends the run with exit status 1 and skips the date and
                // Generic calls.
                if (code != 0)
                    return 1;
                Console.WriteLine("BuscarFechaServidor: " + unemp.BuscarFechaServidor());
                if (args.Length > 4)
                {
                    code = unemp.Generic(args.Skip(4).ToArray<object>(), out data);
                    Console.WriteLine("Generic: " + code + " " + Show(data));
                }
                return 0;
            }
            finally
            {
                ((IDisposable)unemp).Dispose();
            }
        }

        static string Show(object data)
        {
            object[] array = data as object[];
            return array == null ? Convert.ToString(data) : "{" + string.Join(", ", array) + "}";
        }
    }
}
