/*
 * Keeps entity batches in memory and moves each one through a fixed state machine, recording every
 * move. Allowed entity names and their required columns come from configuration under
 * Batching:Entities, where each value is a comma-separated column list. Each state-changing method
 * calls Step, which finds the batch, looks up the Steps row for the action and the current state,
 * sets the new state and appends a change record. Imported rows come from an uploaded spreadsheet,
 * and RowStats counts a row as invalid when any configured column is missing or empty.
 */
using System.Collections.Concurrent;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.Batching.Shared;
using Ixtetor.Vcp.Content;
using static Ixtetor.Vcp.Batching.EntityBatches.EntityBatchState;

namespace Ixtetor.Vcp.Batching.EntityBatches;

public class EntityBatchesAppService(IConfiguration configuration) : IEntityBatchesAppService
{
    /// <summary>
    /// Each entry allows Action in state From and moves the batch to To. Update, ImportRows and
    /// ClearData loop on Draft, so they work only before submission. Started, Cancelled and
    /// Rejected have no outgoing entries, so they are final.
    /// </summary>
    static readonly (string Action, EntityBatchState From, EntityBatchState To)[] Steps =
    [
        ("Update", Draft, Draft), ("ImportRows", Draft, Draft), ("ClearData", Draft, Draft), ("Submit", Draft, Submitted),
        ("Accept", Submitted, Accepted), ("Approve", Accepted, Approved), ("Start", Approved, Started),
        ("Reject", Submitted, Rejected), ("Reject", Accepted, Rejected),
        ("Cancel", Draft, Cancelled), ("Cancel", Submitted, Cancelled), ("Cancel", Accepted, Cancelled), ("Cancel", Approved, Cancelled)
    ];

    /// <summary>
    /// GetAsync and UpdateAsync return this stored object itself as the DTO.
    /// </summary>
    class Batch : EntityBatchDto { public readonly List<Dictionary<string, string>> Rows = []; public readonly List<EntityBatchChangeRecordDto> ChangeRecords = []; }

    /// <summary>
    /// The only store: the queue keeps insertion order for listing, and lookups scan it linearly.
    /// Nothing ever dequeues, so batches are never removed.
    /// </summary>
    readonly ConcurrentQueue<Batch> batches = new();

    /// <summary>
    /// For example, a value "Name,Price" gives ["Name","Price"]. An unconfigured entity throws
    /// KeyNotFoundException, which Program maps to 404.
    /// </summary>
    string[] Columns(string entityName) => configuration[$"Batching:Entities:{entityName}"]?.Split(',') ?? throw new KeyNotFoundException(entityName);

    /// <summary>
    /// Id-based reads and actions go through here, so an unknown id answers 404.
    /// </summary>
    Batch Find(Guid id) => batches.FirstOrDefault(batch => batch.Id == id) ?? throw new KeyNotFoundException($"{id}");

    Batch Step(Guid id, string action, string reason = null)
    {
        var batch = Find(id);
        // When no row matches both the action and the current state, FirstOrDefault yields the
        // default tuple, whose Action is null.
        var step = Steps.FirstOrDefault(step => step.Action == action && step.From == batch.State);
        // A null Action means the move is refused: InvalidOperationException, which becomes 400.
        // For example, Cancel on a Started batch fails because no row starts from Started.
        batch.State = step.Action != null ? step.To : throw new InvalidOperationException($"{action} is not allowed in {batch.State}");
        // The record holds the state after the move and the reason, which is null except for
        // Cancel and Reject, with a UTC time.
        batch.ChangeRecords.Add(new(action, batch.State, reason, DateTime.UtcNow));
        return batch;
    }

    /// <summary>
    /// The columns are read again from configuration on every call. For example, with columns
    /// Name,Price and three rows of which one has an empty Price, this gives TotalCount 3 and
    /// InvalidCount 1.
    /// </summary>
    ImportEntityBatchRowsFromFileOutput RowStats(Batch batch) => new()
    {
        TotalCount = batch.Rows.Count,
        InvalidCount = batch.Rows.Count(row => Columns(batch.EntityName).Any(column => string.IsNullOrEmpty(row.GetValueOrDefault(column))))
    };

    /// <summary>
    /// Uses the header row as keys and turns each cell into a string, so an empty cell becomes "".
    /// A null File throws ArgumentException, which answers 400.
    /// </summary>
    static List<Dictionary<string, string>> ReadRows(EntityBatchCreateDto input) =>
        MiniExcelLibs.MiniExcel.Query((input.File ?? throw new ArgumentException("No file")).OpenReadStream(), true)
            .Cast<IDictionary<string, object>>().Select(row => row.ToDictionary(cell => cell.Key, cell => $"{cell.Value}")).ToList();

    /// <summary>
    /// Matches configured entity names case-insensitively against the filter. A null filter becomes
    /// "" and matches every name.
    /// </summary>
    public async Task<ListResultDto<LookupDto<string>>> GetEntityLookupAsync(LookupRequestDto input) =>
        new(configuration.GetSection("Batching:Entities").GetChildren()
            .Where(entity => entity.Key.Contains(input.Filter ?? "", StringComparison.OrdinalIgnoreCase))
            .Select(entity => new LookupDto<string>(entity.Key, entity.Key)).ToList());

    public async Task<PagedResultDto<EntityBatchDto>> GetListAsync(GetEntityBatchesInput input)
    {
        // A null EntityName lists every batch. TotalCount is taken before paging, so 12 batches
        // with SkipCount 10 and the default page size give TotalCount 12 and two items.
        var found = batches.Where(batch => input.EntityName == null || batch.EntityName == input.EntityName).ToList<EntityBatchDto>();
        return new(found.Count, found.Skip(input.SkipCount).Take(input.MaxResultCount).ToList());
    }

    public async Task<ListResultDto<string>> GetGrantedActionsAsync(Guid id)
    {
        var state = Find(id).State;
        // Distinct keeps each action once, in table order. In Draft this gives Update, ImportRows,
        // ClearData, Submit, Cancel.
        return new(Steps.Where(step => step.From == state).Select(step => step.Action).Distinct().ToList());
    }

    /// <summary>
    /// Emits Graphviz DOT text: every Steps entry becomes a labelled edge, and the batch's current
    /// state node is filled.
    /// </summary>
    public async Task<string> GetDotGraphAsync(Guid id) =>
        $"digraph {{ {Find(id).State} [style=filled]; {string.Join(" ", Steps.Select(step => $"{step.From} -> {step.To} [label={step.Action}];"))} }}";

    public async Task<EntityBatchDto> GetAsync(Guid id) => Find(id);

    public async Task<EntityBatchStateDto> GetStateAsync(Guid id) => new(Find(id).State);

    public async Task<EntityBatchRowStatsDto> GetRowsStateAsync(Guid id) => RowStats(Find(id));

    public async Task<CreateEntityBatchOutput> CreateAsync(string entityName, EntityBatchCreateInput input)
    {
        // Called only as a check, so an unconfigured entity name throws before anything is stored.
        Columns(entityName);
        var batch = new Batch { Id = Guid.NewGuid(), EntityName = entityName, Name = input.Name };
        batches.Enqueue(batch);
        return new(batch.Id);
    }

    public async Task<ImportEntityBatchRowsFromFileOutput> ImportRowsFromFileAsync(Guid id, EntityBatchCreateInputWithStream input)
    {
        // The file is read before Step, so an unreadable file leaves the state and history
        // unchanged.
        var rows = ReadRows(input);
        // Rows are appended, so importing twice accumulates them until ClearData.
        Step(id, "ImportRows").Rows.AddRange(rows);
        return RowStats(Find(id));
    }

    /// <summary>
    /// Only parses the file and returns the rows: the id is neither looked up nor stored to.
    /// </summary>
    public async Task<ParseEntityBatchRowsFromFileOutput> ParseRowsFromFileAsync(Guid id, EntityBatchParseFileInput input) => new(ReadRows(input));

    public async Task<EntityBatchDto> UpdateAsync(Guid id, EntityBatchUpdateDto input)
    {
        var batch = Step(id, "Update");
        batch.Name = input.Name;
        return batch;
    }

    /// <summary>
    /// Leaves the batch in Draft and still adds a change record, even when there were no rows.
    /// </summary>
    public async Task ClearDataAsync(Guid id, EntityBatchUpdateInput input) => Step(id, "ClearData").Rows.Clear();

    public async Task SubmitAsync(Guid id, EntityBatchUpdateInput input) => Step(id, "Submit");

    public async Task AcceptAsync(Guid id, EntityBatchUpdateInput input) => Step(id, "Accept");

    public async Task ApproveAsync(Guid id, EntityBatchUpdateInput input) => Step(id, "Approve");

    public async Task StartAsync(Guid id, EntityBatchUpdateInput input) => Step(id, "Start");

    public async Task CancelAsync(Guid id, EntityBatchUpdateInputWithReason input) => Step(id, "Cancel", input.Reason);

    public async Task RejectAsync(Guid id, EntityBatchUpdateInputWithReason input) => Step(id, "Reject", input.Reason);

    public Task<DownloadTokenResultDto> GenerateDownloadTokenAsync(Guid id, GenerateDownloadTokenInput input) => throw new NotImplementedException();

    public Task<IRemoteStreamContent> GetImportSampleFileAsync(Guid id, GetImportEntityBatchRowsSampleFileInput input) => throw new NotImplementedException();

    public Task<IRemoteStreamContent> GetImportInvalidFileAsync(Guid id, GetImportEntityBatchRowsFileInput input) => throw new NotImplementedException();

    public Task<DownloadTokenResultDto> GetRowsAsExcelDownloadTokenAsync(Guid id, GetEntityBatchRowsAsExcelInput input) => throw new NotImplementedException();

    public Task<IRemoteStreamContent> GetRowsAsExcelFileAsync(Guid id, GetEntityBatchRowsFileInput input) => throw new NotImplementedException();

    public async Task<ListResultDto<EntityBatchChangeRecordDto>> GetChangeRecordsAsync(Guid id) => new(Find(id).ChangeRecords);
}
