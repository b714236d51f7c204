using System;
using System.Collections.ObjectModel;
namespace TALRANIA.SecureMultiSocket
{
    /// <summary>
    /// MultiSocket interface - All server (multisockets) must implement this interface
    /// </summary>
    public interface IMultiSocket : ISocket
    {
        /// <summary>
        /// Occurs when a new client connects to the multisocket
        /// </summary>
        event EventHandler<NewClientEventArgs> OnNewConnection;
        /// <summary>
        /// Occurs when a client connection is dropped from the multisocket
        /// </summary>
        event EventHandler<DisconnectedEventArgs> OnConnectionDropped;
        /// <summary>
        /// Add a user to the multisocket
        /// </summary>
        int AddSocket(ISocket socket);  // Add a user to the Multisocket
        /// <summary>
        /// Remove a user from the multisocket (ánd it's associated connections)
        /// </summary>
        void DropSocket(ISocket socket); // Remove a User from the collection
        /// <summary>
        /// Number of connected multisockets
        /// </summary>
        int ConnectionCount { get; } // The number of  connectioned users
        /// <summary>
        /// List of User connections
        /// </summary>
        Collection<ISocket> Connections { get; } // A list of the users on the multi socket server
    }
}
