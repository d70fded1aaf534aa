/*
 * Gives static access to the dependency injection container for code that cannot take constructor
 * parameters; Initialize must run before any GetService call.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace CYVANO.JobApp.Native.Services;

public static class ServiceProviderHelper
{
    private static IServiceProvider? s_serviceProvider;

    /// <summary>
    /// A later call replaces the provider.
    /// </summary>
    public static void Initialize(IServiceProvider serviceProvider)
    {
        ArgumentNullException.ThrowIfNull(serviceProvider);
        s_serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Throws instead of returning null, both before Initialize and when T is not registered.
    /// </summary>
    public static T GetService<T>()
    {
        if (s_serviceProvider is null)
        {
            throw new InvalidOperationException("No service provider is currently available. Has the 'Initialize' method been called?");
        }

        var service = s_serviceProvider.GetService<T>();
        if (service is null)
        {
            throw new InvalidOperationException("The requested service does not exist.");
        }

        return service;
    }
}
