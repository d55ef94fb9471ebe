/*
 * Wraps step building and a task sequence package query in try/catch blocks that log the exception
 * message and return null instead of throwing. The three step methods only call each step object's
 * own build and return methods. They are marked obsolete as errors, so any call to them fails to
 * compile. GetAllTaskSequencePackages runs a WQL query through the core's lanravanSCCM member, and
 * the connection is taken from the core once, in the constructor.
 */
using System;
using System.Linq;
using IXVEVO.Server.LANRAVAN.Logger;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    [Obsolete("This class is now Depricated.")]
    public class LANRAVANTaskSequenceHelper
    {
        static ILogger log = LogService.GetInstance();
        LANRAVANCore lanravanCore;
        ConnectionManagerBase connection;

        public LANRAVANTaskSequenceHelper(LANRAVANCore lanravanCore)
        {
            this.lanravanCore = lanravanCore;
            connection = lanravanCore.lanravanSCCM.GetConnectionObject();
        }

        [Obsolete("This method is Depricated. Use RunCommandLineAction.GetCommandLine() to create Command Line Step.", true)]
        public IResultObject CreateCommandLineStep(RunCommandLineAction commandLineAction)
        {
            try
            {
                commandLineAction.GetCommandLineStep();
                return commandLineAction.SetCommandLineStep();
            }
            catch (Exception e)
            {
                // Only the message is logged, so the stack trace is lost and the caller sees just
                // a null result.
                log.Error(e.Message);
                return null;
            }
        }

        [Obsolete("This method is Depricated. Use RestartComputerAction.GetRestartComputerActionStep() to create Restart Computer Step.", true)]
        public IResultObject CreateRestartComputerStep(RestartComputerAction restartComputer)
        {
            try
            {
                restartComputer.GetRestartComputerActionStep();
                return restartComputer.SetRestartComputerActionStep();
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return null;
            }
        }

        [Obsolete("This method is Depricated. Use TaskSequenceGroup.CreateGroupStep() to create Group Step.", true)]
        public IResultObject CreateTaskSequenceGroup(TaskSequenceGroup taskSequenceGroup)
        {
            try
            {
                return taskSequenceGroup.CreateGroupStep();
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return null;
            }
        }

        public IResultObject GetAllTaskSequencePackages()
        {
            IResultObject ro = null;
            try
            {
                string query = "select * from SMS_TaskSequencePackage";
                // Returns whatever RunQuery yields. On any exception the method logs it and
                // returns null, so a null result does not tell a failure apart from a query that
                // itself returned null.
                ro = lanravanCore.lanravanSCCM.RunQuery(query);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return null;
            }
            return ro;
        }
    }
}
