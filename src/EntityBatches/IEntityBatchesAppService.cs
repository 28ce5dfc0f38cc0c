/*
 * Declares the batch operations that EntityBatchesAppService implements and Program registers:
 * entity lookup, listing and reading batches with their state, row counts and history, creating
 * and renaming, importing and parsing files, the lifecycle actions, and file downloads. Whether a
 * lifecycle action succeeds depends on the batch's current state, which GetGrantedActionsAsync
 * reports.
 */
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.Batching.Shared;
using Ixtetor.Vcp.Content;

namespace Ixtetor.Vcp.Batching.EntityBatches;

public interface IEntityBatchAppService<TDto, TRowDto>;

public interface IEntityBatchesAppService
{
    Task<ListResultDto<LookupDto<string>>> GetEntityLookupAsync(LookupRequestDto input);
    Task<PagedResultDto<EntityBatchDto>> GetListAsync(GetEntityBatchesInput input);
    /// <summary>
    /// Lists the actions allowed in the current state, each one once.
    /// </summary>
    Task<ListResultDto<string>> GetGrantedActionsAsync(Guid id);
    Task<string> GetDotGraphAsync(Guid id);
    Task<EntityBatchDto> GetAsync(Guid id);
    Task<EntityBatchStateDto> GetStateAsync(Guid id);
    Task<EntityBatchRowStatsDto> GetRowsStateAsync(Guid id);
    Task<CreateEntityBatchOutput> CreateAsync(string entityName, EntityBatchCreateInput input);
    /// <summary>
    /// Returns the batch's counts after the file's rows are appended.
    /// </summary>
    Task<ImportEntityBatchRowsFromFileOutput> ImportRowsFromFileAsync(Guid id, EntityBatchCreateInputWithStream input);
    /// <summary>
    /// Returns the parsed rows without storing them.
    /// </summary>
    Task<ParseEntityBatchRowsFromFileOutput> ParseRowsFromFileAsync(Guid id, EntityBatchParseFileInput input);
    Task<EntityBatchDto> UpdateAsync(Guid id, EntityBatchUpdateDto input);
    Task ClearDataAsync(Guid id, EntityBatchUpdateInput input);
    Task SubmitAsync(Guid id, EntityBatchUpdateInput input);
    Task AcceptAsync(Guid id, EntityBatchUpdateInput input);
    Task ApproveAsync(Guid id, EntityBatchUpdateInput input);
    Task StartAsync(Guid id, EntityBatchUpdateInput input);
    /// <summary>
    /// Cancel and Reject are the only actions that take a reason, and it is kept in the change
    /// record.
    /// </summary>
    Task CancelAsync(Guid id, EntityBatchUpdateInputWithReason input);
    Task RejectAsync(Guid id, EntityBatchUpdateInputWithReason input);
    Task<DownloadTokenResultDto> GenerateDownloadTokenAsync(Guid id, GenerateDownloadTokenInput input);
    Task<IRemoteStreamContent> GetImportSampleFileAsync(Guid id, GetImportEntityBatchRowsSampleFileInput input);
    Task<IRemoteStreamContent> GetImportInvalidFileAsync(Guid id, GetImportEntityBatchRowsFileInput input);
    Task<DownloadTokenResultDto> GetRowsAsExcelDownloadTokenAsync(Guid id, GetEntityBatchRowsAsExcelInput input);
    Task<IRemoteStreamContent> GetRowsAsExcelFileAsync(Guid id, GetEntityBatchRowsFileInput input);
    Task<ListResultDto<EntityBatchChangeRecordDto>> GetChangeRecordsAsync(Guid id);
}
