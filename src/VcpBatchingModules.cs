/*
 * Declares two module classes that override nothing from VcpModule.
 */
using Ixtetor.Vcp.Modularity;

namespace Ixtetor.Vcp.Batching;

public class VcpBatchingApplicationContractsModule : VcpModule;
public class VcpBatchingAspNetCoreModule : VcpModule;
