// Stand-in for the Ixtetor.Vcp framework: only the members that this project calls.
using System.Reflection;
using Ixtetor.Vcp.Modularity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;

namespace Ixtetor.Vcp { public class RemoteServiceAttribute : Attribute { public string Name { get; set; } } }

namespace Ixtetor.Vcp.Features { public class RequiresFeatureAttribute(string name) : Attribute; }

namespace Ixtetor.Vcp.GlobalFeatures { public class RequiresGlobalFeatureAttribute(Type type) : Attribute; }

namespace Ixtetor.Vcp.Application.Dtos
{
public record ListResultDto<T>(IReadOnlyList<T> Items);
public record PagedResultDto<T>(long TotalCount, IReadOnlyList<T> Items) : ListResultDto<T>(Items);
}

namespace Ixtetor.Vcp.Content
{
public interface IRemoteStreamContent;

public class RemoteStreamContent(Stream stream, string contentType = "application/octet-stream") : FileStreamResult(stream, contentType), IRemoteStreamContent;
}

namespace Localization.Resources.VcpUi { public class VcpUiResource; }

namespace Ixtetor.Vcp.Localization
{
public class VcpLocalizationOptions { public LocalizationResources Resources { get; } = new(); }

public class LocalizationResources : Dictionary<Type, LocalizationResource>
{
    public LocalizationResource Get<T>() => TryGetValue(typeof(T), out var resource) ? resource : this[typeof(T)] = new();
}

public class LocalizationResource : List<Type> { public LocalizationResource AddBaseTypes(params Type[] types) { AddRange(types); return this; } }
}

namespace Ixtetor.Vcp.Modularity
{
public class DependsOnAttribute(params Type[] types) : Attribute { public Type[] Types { get; } = types; }

public class ServiceConfigurationContext(IServiceCollection services)
{
    public IServiceCollection Services { get; } = services;
    internal List<object> PreConfigureActions { get; } = [];
}

public abstract class VcpModule
{
    internal ServiceConfigurationContext Context { get; set; }
    public virtual void PreConfigureServices(ServiceConfigurationContext context) { }
    public virtual void ConfigureServices(ServiceConfigurationContext context) { }
    protected void PreConfigure<T>(Action<T> action) => Context.PreConfigureActions.Add(action);
    protected void Configure<T>(Action<T> action) where T : class => Context.Services.Configure(action);
    protected void ExecutePreConfigured<T>(T value) => Context.PreConfigureActions.OfType<Action<T>>().ToList().ForEach(action => action(value));
}
}

namespace Ixtetor.Vcp.AspNetCore.Mvc
{
public abstract class VcpControllerBase : ControllerBase { protected Type LocalizationResource { get; set; } }

public class VcpAspNetCoreMvcOptions { public ConventionalControllerOptions ConventionalControllers { get; } = new(); }

public class ConventionalControllerOptions { public List<Type> FormBodyBindingIgnoredTypes { get; } = []; }

public class VcpAspNetCoreMvcModule : VcpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context) =>
        ExecutePreConfigured(context.Services.AddControllers());
}
}

namespace Microsoft.Extensions.DependencyInjection
{
public static class VcpServiceCollectionExtensions
{
    public static IServiceCollection AddApplication<TModule>(this IServiceCollection services) where TModule : VcpModule
    {
        var context = new ServiceConfigurationContext(services);
        var modules = new List<VcpModule>();
        void Load(Type type)
        {
            if (modules.Any(module => module.GetType() == type)) return;
            foreach (var dependency in type.GetCustomAttributes<DependsOnAttribute>().SelectMany(a => a.Types)) Load(dependency);
            var module = (VcpModule)Activator.CreateInstance(type);
            module.Context = context;
            modules.Add(module);
        }
        Load(typeof(TModule));
        modules.ForEach(module => module.PreConfigureServices(context));
        modules.ForEach(module => module.ConfigureServices(context));
        return services;
    }

    public static IMvcBuilder AddApplicationPartIfNotExists(this IMvcBuilder builder, Assembly assembly) =>
        builder.PartManager.ApplicationParts.OfType<AssemblyPart>().Any(part => part.Assembly == assembly) ? builder : builder.AddApplicationPart(assembly);
}
}
