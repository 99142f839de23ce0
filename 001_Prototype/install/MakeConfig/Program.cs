using System;
using System.IO;

namespace MakeConfig
{
    /// <summary>
    /// Each file named after the two folders is written from the first folder to the same place
    /// under the second, encrypted as FileArchiver encrypts: ConfigUtil.GetXmlDocument decrypts the
    /// config files it reads.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            for (int i = 2; i < args.Length; i++)
            {
                string file = Path.Combine(args[1], Path.GetRelativePath(args[0], args[i]));
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                new FileArchiver().encrypt(args[i], file);
                Console.WriteLine(file);
            }
            return 0;
        }
    }
}
