/*
 * Shapes a lookup result as an id and a display name, plus the optional filter used to request it.
 */
namespace Ixtetor.Vcp.Batching.Shared;

public record LookupDto<TKey>(TKey Id, string DisplayName);
public class LookupRequestDto { public string Filter { get; set; } }
