/*
 * Registers the batching HTTP API with MVC, then sets its localization and binding options.
 */
using Localization.Resources.VcpUi;
using Microsoft.Extensions.DependencyInjection;
using Ixtetor.Vcp.AspNetCore.Mvc;
using Ixtetor.Vcp.Batching.EntityBatches;
using Ixtetor.Vcp.Batching.Localization;
using Ixtetor.Vcp.Localization;
using Ixtetor.Vcp.Modularity;

namespace Ixtetor.Vcp.Batching;

[DependsOn(
    typeof(VcpBatchingApplicationContractsModule),
    typeof(VcpBatchingAspNetCoreModule),
    typeof(VcpAspNetCoreMvcModule)
    )]
public class VcpBatchingHttpApiModule: VcpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        // Runs before the MVC builder is built, so adding this assembly lets its controllers be
        // discovered; the IfNotExists variant avoids adding the part twice.
        PreConfigure<IMvcBuilder>(mvcBuilder =>
        {
            mvcBuilder.AddApplicationPartIfNotExists(typeof(VcpBatchingHttpApiModule).Assembly);
        });
    }

    
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<VcpLocalizationOptions>(options =>
        {
            // VcpBatchingResource gets VcpUiResource as a base type so it can use that resource's
            // texts.
            options.Resources
                .Get<VcpBatchingResource>()
                .AddBaseTypes(
                    typeof(VcpUiResource)
                );
        });
        
        Configure<VcpAspNetCoreMvcOptions>(options =>
        {
            // EntityBatchCreateInputWithStream is the input of the file-import action.
            options.ConventionalControllers.FormBodyBindingIgnoredTypes.Add(typeof(EntityBatchCreateDto));
            options.ConventionalControllers.FormBodyBindingIgnoredTypes.Add(typeof(EntityBatchCreateInputWithStream));
        });
    }
}
