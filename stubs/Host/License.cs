// Stand-in for the host application's licence options (Cybevex.License), which are not here.
namespace Cybevex.License
{
    public static class LicenseOptions
    {
        /// <summary>
        /// Sets the Aspose.Words licence; its refusal goes through to the caller.
        /// </summary>
        public static void SetLicense()
        {
            new Aspose.Words.License().SetLicense("Aspose.Words.lic");
        }
    }
}
