#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;
using scg = global::System.Collections.Generic;
using sys = global::System;

namespace Solveren.Rpc.Exoortho.V1 {
  public static class SolverenOrthoInternalService
  {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      #if !GRPC_DISABLE_FAST_SERIALIZATION
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        context.SetPayloadLength(message.CalculateSize());
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        context.Complete();
        return;
      }
      #endif
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      #if !GRPC_DISABLE_FAST_SERIALIZATION
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      #endif
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    static readonly string __ServiceName = "solveren.rpc.exoortho.v1.SolverenOrthoInternalService";

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Solveren.Rpc.Restoplan.IidMessage> __Marshaller_solveren_rpc_restoplan_IidMessage = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Solveren.Rpc.Restoplan.IidMessage.Parser));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Solveren.Rpc.Exoortho.V1.ListAssetsResponse> __Marshaller_solveren_rpc_exoortho_v1_ListAssetsResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Solveren.Rpc.Exoortho.V1.ListAssetsResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Solveren.Rpc.Exoortho.V1.PullAssetRequest> __Marshaller_solveren_rpc_exoortho_v1_PullAssetRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Solveren.Rpc.Exoortho.V1.PullAssetRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Solveren.Rpc.Exoortho.V1.PullAssetResponse> __Marshaller_solveren_rpc_exoortho_v1_PullAssetResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Solveren.Rpc.Exoortho.V1.PullAssetResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Protobuf.WellKnownTypes.Empty> __Marshaller_google_protobuf_Empty = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Protobuf.WellKnownTypes.Empty.Parser));

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Solveren.Rpc.Restoplan.IidMessage, global::Solveren.Rpc.Exoortho.V1.ListAssetsResponse> __Method_ListAssets = new grpc::Method<global::Solveren.Rpc.Restoplan.IidMessage, global::Solveren.Rpc.Exoortho.V1.ListAssetsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ListAssets",
        __Marshaller_solveren_rpc_restoplan_IidMessage,
        __Marshaller_solveren_rpc_exoortho_v1_ListAssetsResponse);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Solveren.Rpc.Exoortho.V1.PullAssetRequest, global::Solveren.Rpc.Exoortho.V1.PullAssetResponse> __Method_PullAsset = new grpc::Method<global::Solveren.Rpc.Exoortho.V1.PullAssetRequest, global::Solveren.Rpc.Exoortho.V1.PullAssetResponse>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "PullAsset",
        __Marshaller_solveren_rpc_exoortho_v1_PullAssetRequest,
        __Marshaller_solveren_rpc_exoortho_v1_PullAssetResponse);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Solveren.Rpc.Restoplan.IidMessage, global::Google.Protobuf.WellKnownTypes.Empty> __Method_ForceUnlockPatient = new grpc::Method<global::Solveren.Rpc.Restoplan.IidMessage, global::Google.Protobuf.WellKnownTypes.Empty>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ForceUnlockPatient",
        __Marshaller_solveren_rpc_restoplan_IidMessage,
        __Marshaller_google_protobuf_Empty);

    /// <summary>Descriptor for this service.</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      get { return global::Solveren.Rpc.Exoortho.V1.ExoorthoV1Reflection.Descriptor.Services[1]; }
    }

    /// <summary>Client for SolverenOrthoInternalService</summary>
    public class SolverenOrthoInternalServiceClient : grpc::ClientBase<SolverenOrthoInternalServiceClient>
    {
      /// <summary>Creates a new client for SolverenOrthoInternalService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public SolverenOrthoInternalServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for SolverenOrthoInternalService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public SolverenOrthoInternalServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      protected SolverenOrthoInternalServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      protected SolverenOrthoInternalServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::Solveren.Rpc.Exoortho.V1.ListAssetsResponse ListAssets(global::Solveren.Rpc.Restoplan.IidMessage request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ListAssets(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::Solveren.Rpc.Exoortho.V1.ListAssetsResponse ListAssets(global::Solveren.Rpc.Restoplan.IidMessage request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_ListAssets, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Solveren.Rpc.Exoortho.V1.ListAssetsResponse> ListAssetsAsync(global::Solveren.Rpc.Restoplan.IidMessage request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ListAssetsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Solveren.Rpc.Exoortho.V1.ListAssetsResponse> ListAssetsAsync(global::Solveren.Rpc.Restoplan.IidMessage request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_ListAssets, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::Solveren.Rpc.Exoortho.V1.PullAssetResponse> PullAsset(global::Solveren.Rpc.Exoortho.V1.PullAssetRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return PullAsset(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::Solveren.Rpc.Exoortho.V1.PullAssetResponse> PullAsset(global::Solveren.Rpc.Exoortho.V1.PullAssetRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncServerStreamingCall(__Method_PullAsset, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::Google.Protobuf.WellKnownTypes.Empty ForceUnlockPatient(global::Solveren.Rpc.Restoplan.IidMessage request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ForceUnlockPatient(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::Google.Protobuf.WellKnownTypes.Empty ForceUnlockPatient(global::Solveren.Rpc.Restoplan.IidMessage request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_ForceUnlockPatient, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Protobuf.WellKnownTypes.Empty> ForceUnlockPatientAsync(global::Solveren.Rpc.Restoplan.IidMessage request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ForceUnlockPatientAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Google.Protobuf.WellKnownTypes.Empty> ForceUnlockPatientAsync(global::Solveren.Rpc.Restoplan.IidMessage request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_ForceUnlockPatient, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      protected override SolverenOrthoInternalServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        return new SolverenOrthoInternalServiceClient(configuration);
      }
    }
  }
}
#endregion
