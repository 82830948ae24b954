/*
 * Builds a fresh job on every request from the configured answer file and documents folder, then
 * walks the router ids in the query string. Each router delivers the job only on the first
 * request, and its result, outputs or error are written out. Its control is added on every
 * request, postbacks included. Messages the routers left on the job follow all the per-router
 * lines.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Cybevex.Controller;
using Cybevex.Model;
using Cybevex.QAWizard;
using Cybevex.Router;

/// <summary>
/// The host's download page: makes one job from the request, routes it on the first request and
/// shows each router's UI on every request.
/// </summary>
public partial class DownloadPage : Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        JobProperties job = NewJob();
        StringBuilder html = new StringBuilder();

        foreach (string router in Request.QueryString.GetValues("router") ?? new string[0])
        {
            // A value that is not a GUID throws here, outside the try below, and fails the whole
            // page.
            Guid routerId = new Guid(router);
            if (!IsPostBack)
            {
                try
                {
                    RouterResult result = RouterService.DeliverDocument(routerId, job);
                    html.AppendFormat("<p>{0}: {1}</p>", routerId, result.Result);
                    foreach (RouterOutput output in result.Outputs ?? new System.Collections.Generic.List<RouterOutput>())
                    {
                        html.AppendFormat("<p>Output {0}: {1}</p>", HttpUtility.HtmlEncode(output.Name), HttpUtility.HtmlEncode(output.Value));
                    }
                }
                catch (Exception ex)
                {
                    html.AppendFormat("<p>{0}: {1}</p>", routerId, HttpUtility.HtmlEncode(ex.Message));
                }
            }

            // Recreated on every request so that the control exists when a postback's events and
            // posted values are processed.
            WebControl ui = RouterService.CustomUI(routerId, job);
            if (ui != null)
            {
                // A fixed ID made from the router id, "ui" plus 32 hex digits, keeps the control's
                // posted names the same from one request to the next.
                ui.ID = "ui" + routerId.ToString("N");
                phRouters.Controls.Add(new LiteralControl("<table>"));
                phRouters.Controls.Add(ui);
                phRouters.Controls.Add(new LiteralControl("</table>"));
            }
        }

        foreach (Message message in job.Messages)
        {
            html.AppendFormat("<p>{0}: {1} {2}</p>", message.Level, HttpUtility.HtmlEncode(message.Title), HttpUtility.HtmlEncode(message.Text));
        }
        litResults.Text = html.ToString();
    }

    /// <summary>
    /// The host's generation step: the documents are the files of the configured folder, stored
    /// in the document store; every query string key that is a GUID is a routing option.
    /// </summary>
    JobProperties NewJob()
    {
        // Each call makes a new job GUID and user GUID, so every request, postbacks included,
        // stores its documents again under new keys.
        JobProperties job = new JobProperties
        {
            JobGuid = Guid.NewGuid(),
            UserGuid = Guid.NewGuid(),
            ProjectTypeId = (ProjectType)Enum.Parse(typeof(ProjectType), Request.QueryString["projectType"] ?? "Wizard"),
            Wizard = new Cybevex.QAWizard.Wizard(File.ReadAllText(Server.MapPath(ConfigurationManager.AppSettings["answerFile"])))
        };

        // Files are taken in sorted path order, so the job's documents come in the same order on
        // every request. Each file is stored under the job's user and job ids before it joins the
        // job.
        foreach (string file in Directory.GetFiles(Server.MapPath(ConfigurationManager.AppSettings["documentsFolder"])).OrderBy(f => f))
        {
            Document document = new Document { DocumentId = Guid.NewGuid(), DisplayName = Path.GetFileNameWithoutExtension(file), Extension = Path.GetExtension(file) };
            DocumentController.Add(job.UserGuid, job.JobGuid, document, File.ReadAllBytes(file));
            job.Documents.Add(document);
        }

        foreach (string key in Request.QueryString.AllKeys)
        {
            Guid elementTypeId;
            // A query item with no '=' has a null key, and "router" and other non-GUID keys are
            // skipped. A key given twice, such as ?X=a&X=b, gives two options.
            if (key != null && Guid.TryParse(key, out elementTypeId))
            {
                foreach (string value in Request.QueryString.GetValues(key))
                {
                    job.RoutingOptions.Add(new RoutingOption { ElementTypeId = elementTypeId, OutputValue = value });
                }
            }
        }
        return job;
    }
}
