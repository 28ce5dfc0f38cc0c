/*
 * Abstract generic controller base that implements IEntityBatchAppService itself and keeps the
 * injected TAppService in AppService for subclasses to call.
 */
using Ixtetor.Vcp.AspNetCore.Mvc;
using Ixtetor.Vcp.Content;

namespace Ixtetor.Vcp.Batching.EntityBatches;

public abstract class EntityBatchController<TAppService, TDto, TRowDto> : VcpControllerBase, IEntityBatchAppService<TDto, TRowDto>
    where TAppService : IEntityBatchAppService<TDto, TRowDto>
{
    protected TAppService AppService { get; }

    protected EntityBatchController(TAppService appService)
    {
        AppService = appService;
    }
}
