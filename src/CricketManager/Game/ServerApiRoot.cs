using Cricket.Messaging;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public static class ServerApiRoot
    {
        #region - Variables -
        private static IServerRequestSerializer _requestSerializer;
        #endregion - Variables -

        #region - Public methods -
        /// <summary>
        /// Initializes the server API.
        /// </summary>
        /// <param name="serviceRoot">Service object that will host the server API components.</param>
        public static IServerApi InitializeServerApi(GameObject serviceRoot, IWebSocket websocketController, IDatabase database, bool useProductionServer = true)
        {
            // The new serializer is kept in a static field, so later calls to
            // CreateJsonRequestSerializer return this same instance.
            _requestSerializer = CreateJsonRequestSerializer();
            // The database is given to the serializer before the service is built with it.
            _requestSerializer.SetDatabaseController(database);

            return InitializeServerApi(serviceRoot, _requestSerializer, websocketController, useProductionServer);
        }

        /// <summary>
        /// Initializes the server API using a user serializer which inherits the IServerRequestSerializer.
        /// </summary>
        /// <param name="serviceRoot">Service object that will host the server API components.</param>
        /// <param name="useProductionServer">True if the server application data path should point to the 
        /// "Production" directory or false if it should point to "Test".</param>
        public static IServerApi InitializeServerApi(GameObject serviceRoot, IServerRequestSerializer requestSerializer, IWebSocket websocketController, bool useProductionServer)
        {
            // Create and initialize service object
            var service = serviceRoot.CreateServiceManager<WwwServerApi>(true);
            // The service is created on the root object, then initialized with the serializer and
            // socket before it is returned.
            service.Initialize(requestSerializer, websocketController, useProductionServer);

            return service;
        }

        /// <summary>
        /// Returns the stored serializer once one is set. Before that, each call returns a new
        /// instance that is not stored.
        /// </summary>
        public static IServerRequestSerializer CreateJsonRequestSerializer()
        {
            if (_requestSerializer == null)
            {
                return new JsonRequestSerializer();
            }

            return _requestSerializer;
        }
        #endregion - Public methods -
    }
}
