/*
 * Declares a type with no members in the global features namespace.
 */
namespace Ixtetor.Vcp.Batching.GlobalFeatures;

public class EntityBatchFeature;
