// Stand-in for Aspose.Words, a paid library that NuGet doesn't serve. Its licence always refuses:
// no key exists here and none is made. Document stands in for the renderer, and is never reached
// after the licence call.
using System;
using System.Drawing.Printing;
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("The licence '" + licenseName + "' is not valid.");
        }
    }

    public class Document
    {
        public Document(Stream stream)
        {
        }

        public void Print(PrinterSettings printerSettings)
        {
        }
    }
}
