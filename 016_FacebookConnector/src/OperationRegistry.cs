/*
 * Holds static configuration for the connector. OperationTypes is a string-to-Type store filled by
 * registrations keyed on operation names, and OptionBuilder carries the driver options.
 * CreateDataAccess assembles a stack of IDataAccess layers. The static constructor runs both sets
 * of registrations before any static member is first used. SecondaryTypes starts as null, and
 * nothing here assigns it.
 */
using System;
using System.Transactions;
using EvdeFen.Sql;

namespace FacebookConnector {
   internal class OperationRegistry 
   {
      public static KeyValueStore<string, System.Type> OperationTypes = new KeyValueStore<string, System.Type>();
      
      public static KeyValueStore<string, System.Type> SecondaryTypes = null;
      
      public static DbOptionBuilder OptionBuilder = new DbOptionBuilder();

      /// <summary>
      /// Each layer wraps the one built before it, and only the outermost is returned. For
      /// EnhancedQuery the chain runs RootDataSource, TransportLayer, SchemaLayer, QueryLayer,
      /// NormalizationLayer, with PagesQueryProxy on top. For any other option, QueryLayer and the
      /// proxy are left out and NormalizationLayer wraps SchemaLayer directly. In both cases
      /// RootDataSource receives null.
      /// </summary>
      public static IDataAccess CreateDataAccess(DataAccessOptions options)
      {
         if(options == DataAccessOptions.EnhancedQuery)
         {
            IDataAccess root = new RootDataSource(null);
            IDataAccess transport = new TransportLayer(root);
            IDataAccess schema = new SchemaLayer(transport);
            IDataAccess query = new QueryLayer(schema);
            IDataAccess normalization = new NormalizationLayer(query);
            IDataAccess proxy = new PagesQueryProxy(normalization);

            return proxy;
         }
         else
         {
            IDataAccess root = new RootDataSource(null);
            IDataAccess transport = new TransportLayer(root);
            IDataAccess schema = new SchemaLayer(transport);
            IDataAccess normalization = new NormalizationLayer(schema);

            return normalization;
         }

      }


       //Static INITIALIZATION
      static OperationRegistry()
      {
         // Twelve upper-case names, all with the same prefix, are registered against their types.
         // Among them are DeleteEntityOperation, TestConnectionOperation, UpdateOperation and the
         // two upload operations.
         OperationTypes.P("MELMETRO.FACEBOOKADOOPS.SELECTOPERATION", typeof(FacebookOperation2));
         OperationTypes.P("MELMETRO.FACEBOOKADOOPS.RETRIEVEINSIGHTS", typeof(FacebookInsights));
         OperationTypes.P("MELMETRO.FACEBOOKADOOPS.INSERTOPERATION", typeof(FacebookOperation));
         OperationTypes.P("MELMETRO.FACEBOOKADOOPS.CREATEAPPINSIGHTSCHEMA", typeof(CreateAppInsightSchemaOperation));
         OperationTypes.P("MELMETRO.FACEBOOKADOOPS.CREATEINSIGHTSCHEMA", typeof(CreateInsightSchemaOperation));
         OperationTypes.P("MELMETRO.FACEBOOKADOOPS.GETACCESSTOKEN", typeof(FacebookGetOAuthToken));
         OperationTypes.P("MELMETRO.FACEBOOKADOOPS.GETUSERAUTHORIZATIONURL", typeof(FacebookGetAuthUrl));
         OperationTypes.P("MELMETRO.FACEBOOKADOOPS.UPDATEOPERATION", typeof(UpdateOperation));
         OperationTypes.P("MELMETRO.FACEBOOKADOOPS.DELETEOPERATION", typeof(DeleteEntityOperation));
         OperationTypes.P("MELMETRO.FACEBOOKADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
         OperationTypes.P("MELMETRO.FACEBOOKADOOPS.UPLOADPHOTO", typeof(UploadPhotoOperation));
         OperationTypes.P("MELMETRO.FACEBOOKADOOPS.UPLOADVIDEO", typeof(UploadVideoOperation));

         // The evaluator and splitter objects passed below, FacebookQueryEvaluator and
         // PagesQuerySplitter, are each created once, here in the static constructor.
         OptionBuilder.Config(DbOptions.UseOAuth, "*");
         OptionBuilder.Config(DbOptions.HasEmbeddedOAuthToken, true);
         OptionBuilder.Config(DbOptions.NormalizationOptions, NormalizationOption.AddToDefaultNormalizations("-CriteriaWithSubQuery"));
         OptionBuilder.Config(DbOptions.ResourceFile, new string[] { "CreateInsightSchema.RSB", "CreateAppInsightSchema.RSB" });
         OptionBuilder.Config(DbOptions.SupportsAccessMultipleIdSelect, true);
         OptionBuilder.Config(DbOptions.QueryEvaluation, new FacebookQueryEvaluator());
         OptionBuilder.Config(DbOptions.QuerySlicer, new PagesQuerySplitter());
         OptionBuilder.Config(DbOptions.NameDateColumns, new string[] { "AdEffectiveStatus" });
      }
   }
}
