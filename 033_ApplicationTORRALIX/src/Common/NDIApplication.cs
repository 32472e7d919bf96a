using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using TORRALIX.Common;

namespace Application.TORRALIX.Common;

/// <summary>
/// The host of a TORRALIX program. The program adds its own services and logging to
/// _HostBuilder, then Build registers what the program's assembly holds, by kind:
/// <list type="bullet">
/// <item>every ISingletonService, created once the host is built (IAutoInitSingletonService is
/// then initialised);</item>
/// <item>every ApplicationSettings class, loaded from its file by ApplicationSettingsService;</item>
/// <item>every window whose base is a window over a view model type (BaseWindow&lt;T&gt;), with
/// that view model and the view models its constructor takes;</item>
/// <item>the Access Manager settings (TORRALIXSettings).</item>
/// </list>
/// </summary>
public static class NDIApplication
{
    public static IHostBuilder _HostBuilder { get; } = Host.CreateDefaultBuilder();

    public static IHost _Host { get; private set; }

    /// <summary>
    /// True when the NDI Tools that run the bridge services are installed: their launcher is there
    /// (see <see cref="NDILauncherService.LauncherPath"/>). The hosted apps' Bridge button asks for
    /// them to be installed otherwise.
    /// </summary>
    public static bool CanRunExternalBridgeServices => File.Exists(NDILauncherService.LauncherPath);

    /// <summary>
    /// Registers the launcher that opens this program's help page.
    /// </summary>
    public static IHostBuilder AddHelpLauncherService(string helpPage)
    {
        return _HostBuilder.ConfigureServices((context, services) => services.TryAddSingleton(new NDILauncherService(helpPage)));
    }

    /// <remarks>
    /// A program hosted by another (a module that the DLL launcher starts) is not the entry
    /// assembly: the assembly that calls Build, and the TORRALIX assemblies it references, are
    /// scanned too.
    /// </remarks>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IHost Build()
    {
        var caller = Assembly.GetCallingAssembly();
        var types = new[] { Assembly.GetEntryAssembly(), caller, typeof(NDIApplication).Assembly }
            .Concat(caller.GetReferencedAssemblies()
                .Select(Assembly.Load)
                .Where(assembly => assembly.GetReferencedAssemblies().Any(name => name.Name == typeof(NDIApplication).Assembly.GetName().Name)))
            .Where(assembly => assembly != null)
            .Distinct()
            .SelectMany(assembly => assembly.GetTypes())
            .Where(type => type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters)
            .ToList();
        var singletons = types.Where(type => typeof(ISingletonService).IsAssignableFrom(type)).ToList();

        _HostBuilder.ConfigureServices((context, services) =>
        {
            services.TryAddSingleton(_ => new ApplicationSettingsService());
            services.TryAddSingleton(_ => TORRALIXSettings.Load());
            foreach (var type in singletons)
            {
                services.TryAddSingleton(type);
            }
            foreach (var type in types.Where(type => type.IsSubclassOf(typeof(ApplicationSettings))))
            {
                services.TryAddSingleton(type, provider => provider.GetRequiredService<ApplicationSettingsService>().Load(type));
            }
            foreach (var type in types)
            {
                var viewModel = WindowViewModelType(type);
                if (viewModel != null)
                {
                    services.TryAddSingleton(type);
                    AddViewModel(services, viewModel, new HashSet<Type>());
                }
            }
        });

        _Host = _HostBuilder.Build();

        foreach (var type in singletons)
        {
            if (_Host.Services.GetService(type) is IAutoInitSingletonService service)
            {
                service.Init();
            }
        }
        return _Host;
    }

    /// <summary>
    /// The view model type of a window class, from the first generic base over a BaseViewModel.
    /// </summary>
    private static Type WindowViewModelType(Type type)
    {
        if (!typeof(System.Windows.Window).IsAssignableFrom(type))
        {
            return null;
        }
        for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
        {
            if (baseType.IsGenericType)
            {
                var argument = baseType.GetGenericArguments().FirstOrDefault(t => typeof(BaseViewModel).IsAssignableFrom(t));
                if (argument != null)
                {
                    return argument;
                }
            }
        }
        return null;
    }

    private static void AddViewModel(IServiceCollection services, Type viewModel, HashSet<Type> added)
    {
        if (viewModel.IsAbstract || !added.Add(viewModel))
        {
            return;
        }
        services.TryAddSingleton(viewModel);
        foreach (var parameter in viewModel.GetConstructors().SelectMany(constructor => constructor.GetParameters()))
        {
            if (typeof(BaseViewModel).IsAssignableFrom(parameter.ParameterType))
            {
                AddViewModel(services, parameter.ParameterType, added);
            }
        }
    }
}
