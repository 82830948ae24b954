/*
 * Base class for every router. Subclasses implement routing, their per-job user interface and
 * their routing type id. EmailRouter and ManualEmailRouter call the registration helpers from
 * their constructors to record their types and options, and the document helpers pass straight
 * through to DocumentController.
 */
using System;
using Cybevex.Controller;
using Cybevex.Model;
using Cybevex.QAWizard;
using Provider.InfinitiProviderBase;

namespace Cybevex.Router
{
    public abstract class RouterProvider : InfinitiProviderBase
    {
        public abstract RouterResult Route(JobProperties properties);
        public abstract System.Web.UI.WebControls.WebControl CustomUI(JobProperties properties);
        public abstract Guid RoutingTypeID();

        public byte[] GetDocumentBinary(Guid userGuid, Guid documentId, string extension, Guid JobId)
        {
            return DocumentController.GetBinary(userGuid, documentId, extension, JobId);
        }

        public void UpdateDocumentBinary(Guid userGuid, Guid documentId, string extension, byte[] documentBinary)
        {
            // Forwards to DocumentController.Update, whose argument order puts the document id
            // first and the user id third.
            DocumentController.Update(documentId, extension, userGuid, documentBinary);
        }

        public void RegisterRoutingType(Guid id, string description, bool runForAllProjects)
        {
            // Every type registered here is recorded with ProviderType.Router.
            RoutingTypeController.RegisterType(id,
                 description,
                 ProviderType.Router,
                 runForAllProjects);
        }

        public void RegisterRoutingTypeAttribute(Guid routingId, Guid id, string description, int elementLimit, bool required)
        {
            RoutingElementTypeController
                .RegisterTypeAttribute(routingId,
                                        id,
                                        description,
                                        elementLimit,
                                        required);
        }

        public void RegisterRoutingOutput(Guid routingID, Guid id, string description)
        {
            RoutingOutputController.RegisterRouterOutput(routingID, id, description);
        }
    }
}
