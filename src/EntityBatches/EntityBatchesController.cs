/*
 * Exposes entity batch operations over HTTP under api/vcp-batching/entity-batches; each action
 * passes its route values and bound input to the injected IEntityBatchesAppService and returns
 * that service's task unchanged. The controller holds no state and adds no logic, so validation
 * and workflow ordering rest with the service. The class-level attributes require a signed-in user
 * and gate every action behind the VcpBatching.EntityBatchEnable feature and the
 * EntityBatchFeature global feature. Reads use GET, while creation, file parsing and import, and
 * token generation use POST, and edits and workflow transitions use PUT on {id}/....
 */
using Asp.Versioning;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.Batching.GlobalFeatures;
using Ixtetor.Vcp.Batching.Shared;
using Ixtetor.Vcp.Content;
using Ixtetor.Vcp.Features;
using Ixtetor.Vcp.GlobalFeatures;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Ixtetor.Vcp.Batching.EntityBatches;

[RequiresFeature("VcpBatching.EntityBatchEnable")]
[RequiresGlobalFeature(typeof(EntityBatchFeature))]
[RemoteService(Name = "VcpBatching")]
[ControllerName("EntityBatchesController")]
[Route("api/vcp-batching/entity-batches")]
[Authorize]
public class EntityBatchesController : BatchingController, IEntityBatchesAppService
{
    /// <summary>
    /// Every action calls this service, and the class implements the same interface, so each
    /// action's signature must match the service's.
    /// </summary>
    protected IEntityBatchesAppService AppService { get; }

    public EntityBatchesController(IEntityBatchesAppService appService)
    {
        AppService = appService;
    }

    /// <summary>
    /// ASP.NET Core routing ranks the literal segment entity-lookup above the {id} template, so GET
    /// entity-lookup reaches this action rather than GetAsync.
    /// </summary>
    [HttpGet]
    [Route("entity-lookup")]
    public virtual Task<ListResultDto<LookupDto<string>>> GetEntityLookupAsync(LookupRequestDto input)
    {
        return AppService.GetEntityLookupAsync(input);
    }

    /// <summary>
    /// No route template, so this answers GET on the base route; paging and filters come from
    /// GetEntityBatchesInput.
    /// </summary>
    [HttpGet]
    public virtual Task<PagedResultDto<EntityBatchDto>> GetListAsync(GetEntityBatchesInput input)
    {
        return AppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("{id}/granted-actions")]
    public virtual Task<ListResultDto<string>> GetGrantedActionsAsync(Guid id)
    {
        return AppService.GetGrantedActionsAsync(id);
    }

    [HttpGet]
    [Route("{id}/graph")]
    public virtual Task<string> GetDotGraphAsync(Guid id)
    {
        return AppService.GetDotGraphAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<EntityBatchDto> GetAsync(Guid id)
    {
        return AppService.GetAsync(id);
    }

    [HttpGet]
    [Route("{id}/state")]
    public virtual Task<EntityBatchStateDto> GetStateAsync(Guid id)
    {
        return AppService.GetStateAsync(id);
    }

    [HttpGet]
    [Route("{id}/rows-state")]
    public virtual Task<EntityBatchRowStatsDto> GetRowsStateAsync(Guid id)
    {
        return AppService.GetRowsStateAsync(id);
    }

    /// <summary>
    /// The one-segment {entityName} template cannot clash with the two-segment {id}/... POST
    /// routes.
    /// </summary>
    [HttpPost]
    [Route("{entityName}")]
    public virtual Task<CreateEntityBatchOutput> CreateAsync(string entityName, EntityBatchCreateInput input)
    {
        return AppService.CreateAsync(entityName, input);
    }

    /// <summary>
    /// EntityBatchCreateInputWithStream is one of the types the HTTP API module adds to
    /// FormBodyBindingIgnoredTypes.
    /// </summary>
    [HttpPost]
    [Route("{id}/import-from-file")]
    public virtual Task<ImportEntityBatchRowsFromFileOutput> ImportRowsFromFileAsync(Guid id, EntityBatchCreateInputWithStream input)
    {
        return AppService.ImportRowsFromFileAsync(id, input);
    }


    /// <summary>
    /// Takes EntityBatchParseFileInput rather than the stream-carrying input used by
    /// ImportRowsFromFileAsync.
    /// </summary>
    [HttpPost]
    [Route("{id}/parse-file")]
    public virtual Task<ParseEntityBatchRowsFromFileOutput> ParseRowsFromFileAsync(Guid id, EntityBatchParseFileInput input)
    {
        return AppService.ParseRowsFromFileAsync(id, input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<EntityBatchDto> UpdateAsync(Guid id, EntityBatchUpdateDto input)
    {
        return AppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// Clear-data and the transitions below share EntityBatchUpdateInput; only cancel and reject
    /// take the variant with a reason.
    /// </summary>
    [HttpPut]
    [Route("{id}/clear-data")]
    public virtual Task ClearDataAsync(Guid id, EntityBatchUpdateInput input)
    {
        return AppService.ClearDataAsync(id, input);
    }

    [HttpPut]
    [Route("{id}/submit")]
    public virtual Task SubmitAsync(Guid id, EntityBatchUpdateInput input)
    {
        return AppService.SubmitAsync(id, input);
    }

    [HttpPut]
    [Route("{id}/accept")]
    public virtual Task AcceptAsync(Guid id, EntityBatchUpdateInput input)
    {
        return AppService.AcceptAsync(id, input);
    }

    [HttpPut]
    [Route("{id}/approve")]
    public virtual Task ApproveAsync(Guid id, EntityBatchUpdateInput input)
    {
        return AppService.ApproveAsync(id, input);
    }

    [HttpPut]
    [Route("{id}/start")]
    public virtual Task StartAsync(Guid id, EntityBatchUpdateInput input)
    {
        return AppService.StartAsync(id, input);
    }

    [HttpPut]
    [Route("{id}/cancel")]
    public virtual Task CancelAsync(Guid id, EntityBatchUpdateInputWithReason input)
    {
        return AppService.CancelAsync(id, input);
    }

    [HttpPut]
    [Route("{id}/reject")]
    public virtual Task RejectAsync(Guid id, EntityBatchUpdateInputWithReason input)
    {
        return AppService.RejectAsync(id, input);
    }

    /// <summary>
    /// Uses POST, while GetRowsAsExcelDownloadTokenAsync issues its token over GET.
    /// </summary>
    [HttpPost]
    [Route("{id}/download-token")]
    public virtual Task<DownloadTokenResultDto> GenerateDownloadTokenAsync(Guid id, GenerateDownloadTokenInput input)
    {
        return AppService.GenerateDownloadTokenAsync(id, input);
    }

    /// <summary>
    /// This action, GetImportInvalidFileAsync, GetRowsAsExcelFileAsync and GetChangeRecordsAsync
    /// are not virtual, so a subclass cannot override them.
    /// </summary>
    [HttpGet]
    [Route("{id}/import-sample-file")]
    public Task<IRemoteStreamContent> GetImportSampleFileAsync(Guid id, GetImportEntityBatchRowsSampleFileInput input)
    {
        return AppService.GetImportSampleFileAsync(id, input);
    }

    [HttpGet]
    [Route("{id}/download-import-invalid-file")]
    public Task<IRemoteStreamContent> GetImportInvalidFileAsync(Guid id, GetImportEntityBatchRowsFileInput input)
    {
        return AppService.GetImportInvalidFileAsync(id, input);
    }

    [HttpGet]
    [Route("{id}/rows-as-excel-download-token")]
    public virtual Task<DownloadTokenResultDto> GetRowsAsExcelDownloadTokenAsync(Guid id, GetEntityBatchRowsAsExcelInput input)
    {
        return AppService.GetRowsAsExcelDownloadTokenAsync(id, input);
    }

    [HttpGet]
    [Route("{id}/rows-as-excel-download-file")]
    public Task<IRemoteStreamContent> GetRowsAsExcelFileAsync(Guid id, GetEntityBatchRowsFileInput input)
    {
        return AppService.GetRowsAsExcelFileAsync(id, input);
    }

    [HttpGet]
    [Route("{id}/change-records")]
    public Task<ListResultDto<EntityBatchChangeRecordDto>> GetChangeRecordsAsync(Guid id)
    {
        return AppService.GetChangeRecordsAsync(id);
    }
}
