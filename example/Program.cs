// Does a COM caller's part: connect, log in, send two records to a provider and read them back.
// Usage: Example.exe server port program
using System;
using KNmOrpreBD;

class Program
{
    static int Main(string[] args)
    {
        KNmOrpre server = new KNmOrpre();
        server.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        int result = server.ProgramLogin(new object[] { args[2], 1 }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + result + " " + error);
        if (result == 0)
        {
            Console.WriteLine("Server date: " + ((object[])dataOut)[0]);
            int errorCount;
            object ownerData = null;
            server.AS_ApplyUpdates("Example", "first record\nsecond record", 0, out errorCount, ref ownerData);
            int recsOut;
            object parameters = DBNull.Value;
            Console.WriteLine(server.AS_GetRecords("Example", -1, out recsOut, 0, "record", ref parameters, ref ownerData));
            Console.WriteLine("RecsOut: " + recsOut);
        }
        server.Dispose();
        return result;
    }
}
