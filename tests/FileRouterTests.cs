/*
 * Runs the file router on jobs built from named documents, then checks the files it writes and the
 * messages it leaves. The two string constants are option keys for the output folder and for
 * whether to create it.
 */
using System;
using System.IO;
using Cybevex.Model;
using Xunit;

namespace Cybevex.Router.Tests
{
    public class FileRouterTests
    {
        static readonly Guid File = new Guid("83025E4C-6A8D-448E-8267-75B7DE91510A");
        const string OutputFolder = "0425FDB3-25DF-4D6C-A97D-6A8F0885BF68";
        const string CreateFolder = "2910C9D8-97F6-4D3A-886F-3CCC0F5F243A";

        static string NewFolder()
        {
            // The parent folder gets a new GUID name and is never created, so the returned "out"
            // folder never exists before a test.
            return Path.Combine(Path.GetTempPath(), "file-router-" + Guid.NewGuid(), "out");
        }

        [Fact]
        public void SavesTheDocumentsUnderTheirCleanedNames()
        {
            string folder = NewFolder();
            // The folder does not exist yet, so "true" for CreateFolder is what lets the save
            // succeed.
            var job = Jobs.New("Q1/Q2 Report.pdf", "Letter.docx").Option(OutputFolder, folder).Option(CreateFolder, "true");

            var result = RouterService.DeliverDocument(File, job);

            Assert.Equal(RouterResultType.Success, result.Result);
            Assert.Equal("Output Folder", result.Outputs[0].Name);
            Assert.Equal(folder, result.Outputs[0].Value);
            // The slash is removed from the saved name, and the test expects each file to hold
            // "content of" plus the original document name.
            Assert.Equal("content of Q1/Q2 Report.pdf", System.IO.File.ReadAllText(Path.Combine(folder, "Q1Q2 Report.pdf")));
            Assert.Equal("content of Letter.docx", System.IO.File.ReadAllText(Path.Combine(folder, "Letter.docx")));
        }

        [Fact]
        public void ReportsMissingDocumentsFoldersAndBadOptions()
        {
            var empty = Jobs.New().Option(OutputFolder, NewFolder());
            // With no documents the router succeeds and only warns, even though its folder does
            // not exist.
            Assert.Equal(RouterResultType.Success, RouterService.DeliverDocument(File, empty).Result);
            Assert.Equal("Warning: No documents generated to save to folder.", empty.Messages());

            string missing = NewFolder();
            var noFolder = Jobs.New("Letter.pdf").Option(OutputFolder, missing);
            Assert.Equal(RouterResultType.Failed, RouterService.DeliverDocument(File, noFolder).Result);
            Assert.Equal("Error: File Router Error: Folder '" + missing + "' does not exist", noFolder.Messages());

            // "yes" is rejected as a CreateFolder value, and the job fails with the Design message
            // shown below.
            var badOption = Jobs.New("Letter.pdf").Option(OutputFolder, NewFolder()).Option(CreateFolder, "yes");
            Assert.Equal(RouterResultType.Failed, RouterService.DeliverDocument(File, badOption).Result);
            Assert.Equal("Error: File Router Error: Invalid Output Folder value. Check router properties in Design.", badOption.Messages());
        }
    }
}
