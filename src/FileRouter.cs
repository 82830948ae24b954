/*
 * Saves each generated document of a job as a file in a configured folder. Route reads the folder
 * and an optional create-folder flag from the routing options, and publishes the folder as the
 * router's output. If there are documents, it optionally creates the folder. It then writes every
 * document's bytes, obtained through GetDocumentBinary, under a name that GetCleanFilename has
 * stripped of characters the file system forbids. A failure becomes an error message and a Failed
 * result rather than an exception.
 */
using System;
using System.Collections.Generic;
using Cybevex.QAWizard;
using Cybevex.Model;
using System.IO;
using System.Web;
using System.Web.Configuration;
using Cybevex.Controller;
using System.Text.RegularExpressions;

namespace Cybevex.Router
{
    /// <summary>
    /// Represents a file router for saving to a windows filesystem folder
    /// </summary>
    public class FileRouter : RouterProvider
    {
        /// <summary>
        /// Used both as the attribute label and as the output name, so the two stay identical.
        /// </summary>
        const string FILE_PATH = "Output Folder";

        Guid m_PathInput = new Guid("0425FDB3-25DF-4D6C-A97D-6A8F0885BF68");
        Guid m_CreatePathInput = new Guid("2910C9D8-97F6-4D3A-886F-3CCC0F5F243A");
        Guid m_PathOutput = new Guid("7A7D89D2-CB97-4FDF-94D4-EE994EDD19AF");

        /// <summary>
        /// Constructor for the file router.
        /// </summary>
        public FileRouter()
        {
            // Setup Routing Type & Attributes
            RegisterRoutingType(RoutingTypeID(), "File", false);
            RegisterRoutingTypeAttribute(RoutingTypeID(), m_PathInput, FILE_PATH, 1, true);
            RegisterRoutingTypeAttribute(RoutingTypeID(), m_CreatePathInput, "Create Folder", 1, false);

            // Setup Routing Outputs
            RegisterRoutingOutput(RoutingTypeID(), m_PathOutput, FILE_PATH);
        }

        /// <summary>
        /// This method is called when a Wizard Routing needs to be processed of this type.
        /// </summary>
        /// <param name="properties">The properties of the wizard.</param>
        public override RouterResult Route(JobProperties properties)
        {
            RouterResult result = new RouterResult();
            List<RouterOutput> outputs = new List<RouterOutput>();
            string path = null;
            string docPath = null;
            bool createFolder = false;

            try
            {
                // Starts as Success and is changed only by the catch block, so an empty document
                // list still ends as Success, with just a warning.
                result.Result = RouterResultType.Success;

                // Read input options
                foreach (RoutingOption opt in properties.RoutingOptions)
                {
                    if (opt.ElementTypeId == m_PathInput)
                    {
                        path = opt.OutputValue;
                    }
                    else if (opt.ElementTypeId == m_CreatePathInput)
                    {
                        // A value that is not true or false fails the whole route; when the option
                        // is absent, no folder is created.
                        if (!bool.TryParse(opt.OutputValue, out createFolder))
                        {
                            throw new ApplicationException("Invalid Output Folder value. Check router properties in Design.");
                        }
                    }
                }

                // Return result
                RouterOutput pathOutput = new RouterOutput();
                pathOutput.ID = m_PathOutput;
                pathOutput.Name = FILE_PATH;
                // Path.Combine with a single argument returns the folder string as configured.
                pathOutput.Value = Path.Combine(path);
                outputs.Add(pathOutput);

                result.Outputs = outputs;

                // Validate options and set router result settings accordingly
                if (String.IsNullOrEmpty(path)) 
                {
                    throw new ApplicationException("No destination folder. Check router properties in Design.");
                }

                // Process complete - build output message
                if (properties.Documents.Count > 0)
                {
                    if (createFolder)
                    {
                        // CreateDirectory also creates any missing parent folders; with the flag
                        // off, the folder must already exist.
                        if (!System.IO.Directory.Exists(path))
                        {
                            System.IO.Directory.CreateDirectory(path);
                        }
                    }

                    if (System.IO.Directory.Exists(path))
                    {
                        // Copy each document to the appropriate path
                        foreach (Document doc in properties.Documents)
                        {
                            // Example: a document named "Q1: Report" with extension ".docx" is
                            // saved as "Q1 Report.docx" in the folder, since ':' is an invalid
                            // file name character on Windows.
                            docPath = Path.Combine(path, GetCleanFilename(doc.DisplayName) + doc.Extension);
                            // WriteAllBytes replaces an existing file, so two documents that clean
                            // to the same name and extension leave only the last one. Files
                            // written before a failure stay on disk.
                            File.WriteAllBytes(docPath, GetDocumentBinary(properties.UserGuid, doc.DocumentId, doc.Extension, properties.JobGuid));
                        }
                    }
                    else
                    {
                        throw new ApplicationException("Folder '" + path + "' does not exist");
                    }
                }
                else
                {
                    properties.AddMessage(new Message("No documents generated to save to folder.", MessageLevel.Warning));
                }
            }
            catch (Exception ex)
            {
                properties.AddMessage(new Message("File Router Error: " + ex.Message, MessageLevel.Error));
                result.Result = RouterResultType.Failed;
            }

            return result;
        }

        public override System.Web.UI.WebControls.WebControl CustomUI(JobProperties properties)
        {
            // This router has no custom UI, so an empty span is returned.
            return new System.Web.UI.WebControls.WebControl(System.Web.UI.HtmlTextWriterTag.Span);
        }

        public override Guid RoutingTypeID()
        {
            return new Guid("83025E4C-6A8D-448E-8267-75B7DE91510A");
        }

        /// <summary>
        /// Removes, rather than replaces, every character in Path.GetInvalidFileNameChars; a name
        /// made only of such characters becomes empty, leaving a file named by its extension alone.
        /// </summary>
        private string GetCleanFilename(string name)
        {
            //Invalid characters
            string regex = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            // Regex.Escape makes characters with a special regex meaning match literally inside
            // the character class.
            string invalid = String.Format(@"[{0}]", regex);

            //Remove invalid chars from name
            name = Regex.Replace(name, invalid, "");

            return name;
        }
    }
}
