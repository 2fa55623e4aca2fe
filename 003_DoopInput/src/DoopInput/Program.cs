/*
 * Holds the entry point and an XML parse method, both empty.
 */
using System.Xml.XPath;
using System.Linq.Expressions;
using Microsoft.Win32;

namespace DoopInput
{
    class Program
    {
        static void Main(string[] args)
        {
        }

        static void xmlParse()
        {
        }
    }
}
