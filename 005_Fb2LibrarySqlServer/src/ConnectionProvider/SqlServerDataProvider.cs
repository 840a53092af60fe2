/*
 * Configures a BLToolkit SQL Server provider that reports the MsSql2008 dialect and gives every
 * command it creates a timeout. The timeout comes either from a module config section or from a
 * fixed value, depending on which constructor built the instance.
 */
namespace Fb2Library.SqlServer.ConnectionProvider
{
   using System;
   using System.Data;

   using BLToolkit.Data;
   using BLToolkit.Data.DataProvider;
   using BLToolkit.Data.Sql.SqlProvider;
   using SqlServerModuleConfigSection = Fb2Library.SqlServer.Config.SqlServerModuleConfigSection;

   internal class SqlServerDataProvider : SqlDataProviderBase
   {
      private readonly SqlServerModuleConfigSection configSection;
      private readonly int commandTimeout;

      public SqlServerDataProvider(SqlServerModuleConfigSection configSection)
      {
         if (configSection == null)
            throw new ArgumentNullException("configSection");

         this.configSection = configSection;
      }

      public SqlServerDataProvider(int commandTimeout)
      {
         if (commandTimeout < 0)
            throw new ArgumentOutOfRangeException("commandTimeout");

         this.commandTimeout = commandTimeout;
      }

      /// <summary>
      /// Only one constructor sets each field. With a config section, commandTimeout stays 0 and is
      /// ignored. With an int, configSection is null, so the fixed value is used.
      /// </summary>
      private int CommandTimeout
      {
         get
         {
            if (this.configSection != null)
               return this.configSection.CommandTimeout;

            return this.commandTimeout; 
         }
      }

      public override string Name
      {
         get { return "MsSql2008"; }
      }

      public override ISqlProvider CreateSqlProvider()
      {
         return new MsSql2008SqlProvider();
      }

      public override IDbCommand CreateCommandObject(IDbConnection connection)
      {
         var command = base.CreateCommandObject(connection);
         // Commands are made by the base provider and then given the timeout, so no caller has to
         // set it.
         command.CommandTimeout = this.CommandTimeout;
         return command;
      }
   }
}
