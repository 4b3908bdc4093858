// The admin's part, and no more: loads the host's data into the Norrovia stand-in, creates the Marketing
// area with its navigator, and runs typed commands against them, one a line, from standard input.
using System;
using System.IO;
using System.Xml.Linq;

namespace Norrovia.Management.Marketing.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono MarketingAdmin.exe HOST.json FILES-FOLDER < commands");
                return 2;
            }

            var admin = new Admin(File.ReadAllText(args[0]), args[1], XElement.Parse("<Area><DefaultAction Url=\"/Admin/Module/OMC/Default.aspx\" /></Area>"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine("> " + line);
                    Console.Write(admin.Run(line));
                }
            }
            return 0;
        }
    }
}
