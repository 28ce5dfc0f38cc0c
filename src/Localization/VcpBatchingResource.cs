/*
 * Declares a class with no members in the localization namespace.
 */
namespace Ixtetor.Vcp.Batching.Localization;

public class VcpBatchingResource;
