using System;
using System.IO;
using torneTec.HostCoreServer.Serialization;

namespace PrintDocument
{
    /// <summary>
    /// Reads a file in the current or the old format and prints it in the current format.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            XmlSerializer serializer = new XmlSerializer();
            using (StreamReader reader = new StreamReader(args[0]))
            {
                serializer.Write(Console.Out, serializer.Read(reader));
            }
            Console.WriteLine();
        }
    }
}
