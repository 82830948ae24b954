/*
 * Runs the application's delivery and submission providers as a single routing type. For any
 * project type other than Webform, Route hands the job's documents to each delivery provider. It
 * then submits the wizard through each submission provider for every project type. CustomUI makes
 * the same two passes to gather each provider's controls into one span, and a failing provider is
 * reported while the loop moves on to the next one.
 */
using System;
using Cybevex.Delivery;
using Cybevex.Model;
using Cybevex.QAWizard;
using Cybevex.Submission;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace Cybevex.Router
{
    public class LegacyRouter : RouterProvider
    {
        public override RouterResult Route(JobProperties properties)
        {
            // Starts as Complete. Any provider failure sets Fail, and later successes do not reset
            // it.
            RouterResult routerResult = new RouterResult() { Result = RouterResultType.Complete };

            // Webform projects skip document delivery but still go through submission below.
            if (properties.ProjectTypeId != ProjectType.Webform)
            {
                try
                {
                    foreach (DeliveryProvider provider in DeliveryService.Providers)
                    {
                        // Each provider has its own try, so an exception is logged as an Error
                        // naming that provider and the loop continues with the next one.
                        try
                        {
                            DeliveryService.DeliverDocument(provider.Name, properties.UserGuid, properties.JobGuid, properties.Documents, properties.Wizard);
                        }
                        catch (Exception ex)
                        {
                            properties.AddMessage(new Message(provider.Name + " Failure: " + ex.Message, MessageLevel.Error));
                            routerResult.Result = RouterResultType.Fail;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached only when enumerating the providers themselves throws. The remaining
                    // delivery providers are then skipped, but submission below still runs.
                    properties.AddMessage(new Message("Problem running Legacy Providers: " + ex.Message, MessageLevel.Error));
                    routerResult.Result = RouterResultType.Fail;
                }
            }

            try
            {
                foreach (SubmissionProvider provider in SubmissionService.Providers)
                {
                    try
                    {
                        SubmissionService.Submit(provider.Name, properties.UserGuid, properties.Wizard);
                    }
                    catch (Exception ex)
                    {
                        properties.AddMessage(new Message(provider.Name + " Failure: " + ex.Message, MessageLevel.Error));
                        routerResult.Result = RouterResultType.Fail;
                    }
                }
            }
            catch (Exception ex)
            {
                properties.AddMessage(new Message("Problem running Legacy Providers: " + ex.Message, MessageLevel.Error));
                routerResult.Result = RouterResultType.Fail;
            }

            return routerResult;
        }

        public override WebControl CustomUI(JobProperties properties)
        {
            WebControl content = new WebControl(HtmlTextWriterTag.Span);

            // Uses the same Webform rule as Route. Failures here only add messages, because
            // CustomUI has no result to set and always returns the span, which may be empty.
            if (properties.ProjectTypeId != ProjectType.Webform)
            {
                try
                {
                    foreach (DeliveryProvider provider in DeliveryService.Providers)
                    {
                        try
                        {
                            content.Controls.Add(DeliveryService.CustomUI(provider.Name, properties.UserGuid, properties.JobGuid, properties.Documents, properties.Wizard));
                        }
                        catch (Exception ex)
                        {
                            properties.AddMessage(new Message(provider.Name + " Failure: " + ex.Message, MessageLevel.Error));
                        }
                    }
                }
                catch (Exception ex)
                {
                    properties.AddMessage(new Message("Problem running Legacy Providers: " + ex.Message, MessageLevel.Error));
                }
            }

            try
            {
                foreach (SubmissionProvider provider in SubmissionService.Providers)
                {
                    try
                    {
                        content.Controls.Add(SubmissionService.CustomUI(provider.Name, properties.UserGuid, properties.Wizard));
                    }
                    catch (Exception ex)
                    {
                        properties.AddMessage(new Message(provider.Name + " Failure: " + ex.Message, MessageLevel.Error));
                    }
                }
            }
            catch (Exception ex)
            {
                properties.AddMessage(new Message("Problem running Legacy Providers: " + ex.Message, MessageLevel.Error));
            }

            return content;
        }

        public override Guid RoutingTypeID()
        {
            // A new Guid is built on each call, but Guid equality compares values, so every call
            // matches the same router id.
            return new Guid("7942312B-5F41-43B8-8680-7C6C51B73802");
        }
    }
}
