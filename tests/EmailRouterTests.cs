/*
 * Runs the email router on jobs built from named documents and routing options, then checks the
 * mail text that each test expects to find by a unique subject or body marker. The string
 * constants are element type ids used as option keys, and MhtBodyDocument has the same GUID as the
 * router id itself. Jobs whose mail must not go out share one marker, so a single lookup at the
 * end covers all of them.
 */
using System;
using Cybevex.Model;
using Xunit;

namespace Cybevex.Router.Tests
{
    public class EmailRouterTests
    {
        static readonly Guid Email = new Guid("230DD56C-0018-4D49-945E-5B6E5B08EAF6");
        const string To = "1CFC7329-3410-4FFF-B979-7E8703403CE3";
        const string From = "34BA9167-353E-4B91-8796-0167E15252D4";
        const string Body = "92380C66-D038-44D7-A6DA-A52A2CD202A0";
        const string Subject = "580C5529-5A20-4E2C-B80E-53563E62E1E5";
        const string Bcc = "345109CB-2216-4FEE-88B3-ABB78BBC3A73";
        const string MhtBodyDocument = "230DD56C-0018-4D49-945E-5B6E5B08EAF6";
        const string ReplyTo = "5D1E3A7B-9C42-4F6E-8B1A-2E7C4D9F0A63";

        [Fact]
        public void MailsEveryDocumentToTheDeduplicatedAddresses()
        {
            string subject = "Documents " + Guid.NewGuid();
            // ann is given twice and must appear once in each header. cat, the only Bcc, appears
            // among the envelope recipients in X-RcptTo but not in To.
            var job = Jobs.New("Q1/Q2 Report.pdf", "Letter.docx")
                .Option(To, "ann@example.test").Option(To, "ann@example.test").Option(To, "bob@example.test")
                .Option(Bcc, "cat@example.test").Option(Subject, subject).Option(From, "office@example.test")
                .Option(Body, "<p>Your documents</p>");

            Assert.Equal(RouterResultType.Complete, RouterService.DeliverDocument(Email, job).Result);

            string mail = Jobs.Mail(subject);
            Assert.Contains("X-RcptTo: ann@example.test, bob@example.test, cat@example.test\n", mail);
            Assert.Contains("To: ann@example.test, bob@example.test\n", mail);
            Assert.Contains("From: office@example.test", mail);
            Assert.Contains("content-type: text/html; charset=utf-8", mail);
            // The slash is dropped from the document name, and the name with a space is quoted
            // while Letter.docx is not.
            Assert.Contains("name=\"Q1Q2 Report.pdf\"", mail);
            Assert.Contains("name=Letter.docx", mail);
            Assert.DoesNotContain("Reply-To", mail);
        }

        [Fact]
        public void GivesTheReplyToOptionItsOwnHeader()
        {
            string subject = "Reply " + Guid.NewGuid();
            var job = Jobs.New("Letter.docx").Option(To, "ann@example.test").Option(Subject, subject)
                .Option(From, "office@example.test").Option(ReplyTo, "desk@example.test");

            Assert.Equal(RouterResultType.Complete, RouterService.DeliverDocument(Email, job).Result);
            Assert.Contains("Reply-To: desk@example.test", Jobs.Mail(subject));
        }

        [Fact]
        public void SendsNothingWithoutSubjectAndFailsOnBadAddressesAndTheMhtLicence()
        {
            string marker = "Body " + Guid.NewGuid();
            var noSubject = Jobs.New("Letter.docx").Option(To, "ann@example.test").Option(From, "office@example.test").Option(Body, marker);
            // With no subject the router reports Complete and adds no message, yet sends nothing,
            // as the final check shows.
            Assert.Equal(RouterResultType.Complete, RouterService.DeliverDocument(Email, noSubject).Result);
            Assert.Empty(noSubject.Messages);

            var badTo = Jobs.New("Letter.docx").Option(To, "not an address").Option(From, "office@example.test").Option(Subject, marker);
            Assert.Equal(RouterResultType.Fail, RouterService.DeliverDocument(Email, badTo).Result);
            Assert.StartsWith("Warning: Email Routing Error: ", badTo.Messages());

            var mht = Jobs.New("Body.mht", "Letter.docx").Option(To, "ann@example.test").Option(From, "office@example.test")
                .Option(Subject, marker).Option(MhtBodyDocument, "Body");
            // Naming Body.mht as the body document makes the router set the Aspose.Email licence,
            // which refuses, so the job fails with that exception's message.
            Assert.Equal(RouterResultType.Fail, RouterService.DeliverDocument(Email, mht).Result);
            Assert.Equal("Warning: Email Routing Error: The licence 'Aspose.Email.lic' is not valid.", mht.Messages());

            // The marker was the body of the first job and the subject of the other two, so a null
            // here means none of the three was sent.
            Assert.Null(Jobs.Mail(marker));
        }
    }
}
