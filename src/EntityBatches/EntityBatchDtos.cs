/*
 * Defines the data exchanged with the entity batch service: a batch and its lifecycle state, row
 * counts, parsed rows, change records, and the inputs for listing, creating, renaming and
 * importing. Several inputs are empty classes, or they inherit their only member, the uploaded
 * File, from EntityBatchCreateDto.
 */
using System.Text.Json.Serialization;

namespace Ixtetor.Vcp.Batching.EntityBatches;

/// <summary>
/// Serializes the state as its name rather than its number, so JSON carries "Started" or
/// "Rejected", which the test's text assertions depend on.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<EntityBatchState>))]
public enum EntityBatchState { Draft, Submitted, Accepted, Approved, Started, Cancelled, Rejected }

public class EntityBatchDto { public Guid Id { get; set; } public string EntityName { get; set; } public string Name { get; set; } public EntityBatchState State { get; set; } }
public record EntityBatchStateDto(EntityBatchState State);
public class EntityBatchRowStatsDto { public int TotalCount { get; set; } public int InvalidCount { get; set; } }
public class ImportEntityBatchRowsFromFileOutput : EntityBatchRowStatsDto;
public record ParseEntityBatchRowsFromFileOutput(List<Dictionary<string, string>> Rows);
public record CreateEntityBatchOutput(Guid Id);
public record DownloadTokenResultDto;
public record EntityBatchChangeRecordDto(string Action, EntityBatchState State, string Reason, DateTime Time);

/// <summary>
/// MaxResultCount defaults to 10, so a list request without it returns at most ten batches after
/// skipping SkipCount.
/// </summary>
public class GetEntityBatchesInput { public string EntityName { get; set; } public int SkipCount { get; set; } public int MaxResultCount { get; set; } = 10; }
public class EntityBatchCreateInput { public string Name { get; set; } }
public class EntityBatchUpdateDto { public string Name { get; set; } }
public class EntityBatchCreateDto { public IFormFile File { get; set; } }
public class EntityBatchCreateInputWithStream : EntityBatchCreateDto;
public class EntityBatchParseFileInput : EntityBatchCreateDto;
public class EntityBatchUpdateInput;
public class EntityBatchUpdateInputWithReason : EntityBatchUpdateInput { public string Reason { get; set; } }
public class GenerateDownloadTokenInput;
public class GetEntityBatchRowsAsExcelInput;
public class GetImportEntityBatchRowsSampleFileInput;
public class GetImportEntityBatchRowsFileInput;
public class GetEntityBatchRowsFileInput;
