/*
 * Runs a SQL Server stored procedure over OLE DB for a job and returns its scalar result as the
 * router's Response output. The constructor registers a provider settings type holding a default
 * connection string. It also registers three routing attributes: a connection override, the
 * procedure name and its parameters. Route uses the override when present and otherwise the
 * provider default, then validates all three values. EvaluateParameters turns the parameter text
 * into name/value pairs, which are passed to CallStoredProcedure. Any exception along the way
 * becomes an error message and a Failed result.
 */
using System;
using System.Collections.Generic;
using Cybevex.QAWizard;
using Cybevex.Controller;
using Cybevex.Model;

namespace Cybevex.Router
{
    class SQLServerRouter : RouterProvider
    {
        /// <summary>
        /// Shared by the output registration and the output built in Route, so the names match.
        /// </summary>
        const string RESPONSE_OUTPUT = "Response"; 
        Guid m_SettingsType = new Guid("0E792312-BAFE-444A-A789-C7B0B4111938");
        /// <summary>
        /// Element of the provider settings that holds the fallback connection string, used when a
        /// job supplies no override.
        /// </summary>
        Guid m_SettingsElementDefaultconn = new Guid("1ADAC843-D5C6-4843-B2FB-AFA7B23ACEDC");

        Guid m_RoutingElementConnOverride = new Guid("B9C2C419-2395-4EA2-9511-43E38CC7A46A");
        Guid m_RoutingElementStoredProcName = new Guid("CBD95F32-3C0D-4DBB-A9AE-27365CF1484F");
        Guid m_RoutingElementStoredProcParams = new Guid("DF33399F-F148-450E-AC23-004634AAF41A");

        Guid m_Routing_Output_Element_Proc_Output = new Guid("F5B0E2D0-0982-4053-809C-7BF029888CD8");

        public SQLServerRouter()
        {
            // Setup Provider Settings Type
            base.RegisterProviderSettingsType(m_SettingsType, "SQL Server");

            // Setup Provider Settings Element Type
            base.RegisterProviderSettingsElementType(m_SettingsElementDefaultconn, m_SettingsType, "Default OLEDB Connection String", true, 0, null);

            // Setup Routing Type & Attributes
            RegisterRoutingType(RoutingTypeID(), "SQL Server", false);
            RegisterRoutingTypeAttribute(RoutingTypeID(), m_RoutingElementConnOverride, "OLEDB Connection String", 1, false);
            RegisterRoutingTypeAttribute(RoutingTypeID(), m_RoutingElementStoredProcName, "Stored Procedure Name", 1, false);
            RegisterRoutingTypeAttribute(RoutingTypeID(), m_RoutingElementStoredProcParams, "Stored Procedure Parameters", 1, false);

            // Setup Routing Outputs
            RegisterRoutingOutput(RoutingTypeID(), m_Routing_Output_Element_Proc_Output, RESPONSE_OUTPUT);
        }

        public override System.Web.UI.WebControls.WebControl CustomUI(JobProperties properties)
        {
            return new System.Web.UI.WebControls.WebControl(System.Web.UI.HtmlTextWriterTag.Span);
        }

        public override RouterResult Route(JobProperties properties)
        {
            RouterResult result = new RouterResult();
            List<RouterOutput> outputs = new List<RouterOutput>();

            try
            {
                // Read input options
                string connOverrideString = null;
                string storedProcName = null;
                string storedProcParams = null;
                    
                foreach (RoutingOption opt in properties.RoutingOptions)
                {
                    if (opt.ElementTypeId == m_RoutingElementConnOverride)
                    {
                        connOverrideString = opt.OutputValue;
                    }
                    else if (opt.ElementTypeId == m_RoutingElementStoredProcName)
                    {
                        storedProcName = opt.OutputValue;
                    }
                    else if (opt.ElementTypeId == m_RoutingElementStoredProcParams)
                    {
                        storedProcParams = opt.OutputValue;
                    }
                }
                
                // Read provider and element settings
                // Get Settings for this provider
                if (connOverrideString == null || connOverrideString == "")
                {
                    // Consulted only when the job gives no override, so a per-job connection
                    // string takes precedence over the configured default.
                    ProviderSettingsElementTypeCollection settingTypes = ProviderSettingsElementTypeController.GetProviderSettingsElementTypes(m_SettingsType);

                    connOverrideString = settingTypes[m_SettingsElementDefaultconn].ElementValue;
                }
                
                // Validate options and set router result settings accordingly
                if (connOverrideString == null || connOverrideString == "")
                {
                    throw new ApplicationException("No OLEDB connection string. Set a default in Manage or check router properties in Design.");
                }
                if (String.IsNullOrEmpty(storedProcName))
                {
                    throw new ApplicationException("No stored procedure name. Check router properties in Design.");
                }

                // An empty parameter text fails the route, so at least one parameter line is
                // required.
                if (String.IsNullOrEmpty(storedProcParams))
                {
                    throw new ApplicationException("No stored procedure parameters'. Check router properties in Design.");
                }

                // evaluate parameters
                Dictionary<string, string> parameters = EvaluateParameters(storedProcParams, properties.Wizard);

                RouterOutput procOutput = new RouterOutput();
                procOutput.ID = m_Routing_Output_Element_Proc_Output;
                procOutput.Name = RESPONSE_OUTPUT;
                // The call runs before result.Outputs is set, so a failed call leaves the result
                // without outputs.
                procOutput.Value = CallStoredProcedure(parameters, connOverrideString, storedProcName);
                outputs.Add(procOutput);
                result.Outputs = outputs;

                result.Result = RouterResultType.Success;
            }
            catch (Exception ex)
            {
                Message msg = new Message(ex.Message, MessageLevel.Error, "SQL Server Router Error");
                properties.AddMessage(msg);
                result.Result = RouterResultType.Failed;
            }

            return result;
        }

        private Dictionary<string, string> EvaluateParameters(string processedParams, Wizard wizard)
        {
            Dictionary<string, string> resultParams = new Dictionary<string, string>();
        
            // Splits on '\r' and '\n' separately, so a "\r\n" break yields an empty string between
            // them, which the empty check skips.
            foreach (string line in processedParams.Split("\r\n".ToCharArray()))
            {
                if (!String.IsNullOrEmpty(line))
                {
                    // Splits at the first '=' and trims both sides. Example: "Region = North=East"
                    // gives the name "Region" and the value "North=East". Every non-empty line,
                    // including whitespace-only ones, needs an '=', because otherwise IndexOf
                    // returns -1 and Substring throws, which fails the route.
                    string fieldName = line.Substring(0, line.IndexOf('=')).Trim();
                    string value = line.Substring(line.IndexOf('=') + 1, line.Length - line.IndexOf('=') - 1).Trim();
                    // The placeholder "[cybevexanswerfile]", in any case, is replaced by the
                    // whole wizard serialised as XML.
                    if (value.ToLower() != "[cybevexanswerfile]")
                    {
                        // Dictionary.Add throws on a repeated name, so each parameter name may
                        // appear only once; names that differ only in case are separate keys.
                        resultParams.Add(fieldName, value);
                    }
                    else
                    {
                        resultParams.Add(fieldName, wizard.WizardToString(AnswerFileFormat.Xml));
                    }
                }
            }

            return resultParams;
        }

        /// <summary>
        /// Opens a connection and runs spName as a stored procedure, with every dictionary entry as
        /// a string parameter. It returns the first column of the first row as text.
        /// </summary>
        private string CallStoredProcedure(Dictionary<string, string> parameters, string connStr, string spName)
        {
            //data adapter to connect to database
            System.Data.OleDb.OleDbConnection aConnection = new System.Data.OleDb.OleDbConnection(connStr);
            try
            {
                aConnection.Open();

                //data query
                System.Data.OleDb.OleDbCommand command = new
                          System.Data.OleDb.OleDbCommand(spName, aConnection);
                command.CommandType = System.Data.CommandType.StoredProcedure;

                foreach (string key in parameters.Keys)
                {
                    // Parameters are added in the dictionary's enumeration order, with the key as
                    // the parameter name and the value as a string.
                    command.Parameters.AddWithValue(key, parameters[key]);
                }

                // ExecuteScalar gives null when the procedure returns no rows, which becomes an
                // empty string; a DBNull value also converts to an empty string.
                object value = command.ExecuteScalar();
                if(value != null)
                {
                    return value.ToString();
                }

                return string.Empty;
            }
            catch (Exception e)
            {
                // Only the procedure name and the original message are carried into the new
                // exception, which Route's catch reports as the job's error.
                throw new Exception("Execution of stored procedure '" + 
                    spName + "' failed with error: '" + e.Message + "'");
            }
            finally
            {
                if(aConnection != null)
                {
                    // Runs on success and failure alike, so the connection is closed before the
                    // result or the exception leaves the method.
                    aConnection.Close();
                }
            }
        }

        public override Guid RoutingTypeID()
        {
            // Fixed identity under which the constructor registers this routing type, its
            // attributes and its output.
            return new Guid("A2A5A7BF-D138-462A-B3BC-1E1378B5FAD3");
        }
    }
}
