/*
 * Tests the router that calls a stored procedure named by one routing option. A second option
 * gives name=value pairs, one per line, and [CybevexAnswerFile] stands for the job's answer file.
 * The success test creates the procedure in a local database first. The failure cases check both
 * the Failed result and the error message text.
 */
using System;
using Cybevex.Model;
using Cybevex.QAWizard;
using MySqlConnector;
using Xunit;

namespace Cybevex.Router.Tests
{
    public class SqlServerRouterTests
    {
        static readonly Guid SqlServer = new Guid("A2A5A7BF-D138-462A-B3BC-1E1378B5FAD3");
        const string ProcedureName = "CBD95F32-3C0D-4DBB-A9AE-27365CF1484F";
        const string ProcedureParameters = "DF33399F-F148-450E-AC23-004634AAF41A";

        [Fact]
        public void CallsTheProcedureWithTheAnswerFileThroughManagesConnection()
        {
            using (MySqlConnection connection = new MySqlConnection("Server=127.0.0.1;Database=cybevex;User ID=cybevex;Password=cybevex"))
            {
                connection.Open();
                // The procedure joins the greeting with the name element read from the answers
                // XML, so the answer file from Jobs yields "Hello, " followed by that name.
                new MySqlCommand("CREATE OR REPLACE PROCEDURE greet(IN greeting VARCHAR(50), IN answers TEXT) "
                    + "SELECT CONCAT(greeting, ', ', ExtractValue(answers, '/answers/name'))", connection).ExecuteNonQuery();
            }
            // The value reaches the procedure without the space after the equals sign, as the
            // "Hello, " output shows; the pairs are split on CRLF.
            var job = Jobs.New().Option(ProcedureName, "greet").Option(ProcedureParameters, "greeting = Hello\r\nanswers=[CybevexAnswerFile]");

            RouterResult result = RouterService.DeliverDocument(SqlServer, job);

            Assert.Equal(RouterResultType.Success, result.Result);
            Assert.Equal("Response", result.Outputs[0].Name);
            Assert.Equal("Hello, Ada", result.Outputs[0].Value);
        }

        /// <summary>
        /// Shared check for every failure case: the result is Failed, the first message carries the
        /// router's error title, and the full message text is returned for comparison.
        /// </summary>
        static string Failure(JobProperties job)
        {
            Assert.Equal(RouterResultType.Failed, RouterService.DeliverDocument(SqlServer, job).Result);
            Assert.Equal("SQL Server Router Error", job.Messages[0].Title);
            return job.Messages();
        }

        [Fact]
        public void FailsOnMissingSettingsBadParametersAndProcedureErrors()
        {
            Assert.Equal("Error: No stored procedure name. Check router properties in Design.",
                Failure(Jobs.New().Option(ProcedureParameters, "a=1")));
            Assert.Equal("Error: No stored procedure parameters'. Check router properties in Design.",
                Failure(Jobs.New().Option(ProcedureName, "greet")));
            // A parameter line with no equals sign fails with the framework's argument error about
            // a negative length.
            Assert.StartsWith("Error: Length cannot be less than zero.",
                Failure(Jobs.New().Option(ProcedureName, "greet").Option(ProcedureParameters, "greeting Hello")));
            Assert.StartsWith("Error: Execution of stored procedure 'no_such_procedure' failed with error: 'PROCEDURE cybevex.no_such_procedure does not exist'",
                Failure(Jobs.New().Option(ProcedureName, "no_such_procedure").Option(ProcedureParameters, "a=1")));
        }
    }
}
