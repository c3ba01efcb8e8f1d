/*
 * Defines three protocol buffer messages for an auto-detection call. The request carries a
 * MeshKey, a JawType, a list of ToothNumber entries, two further enums and an optional float. The
 * response holds a list of ToothLocation entries, and ToothLocation pairs a ToothNumber with a
 * Vec3. Each class writes itself in InternalWriteTo, sizes itself in CalculateSize with the same
 * presence checks, and parses in InternalMergeFrom, which loops over wire tags and keeps tags it
 * does not recognize in _unknownFields so they are written back out. Singular fields at their
 * default are left off the wire, except SkipPenalty, whose presence is a bit in _hasBits0.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1 {

#region Messages
/// <summary>
/// Request message; Clone copies it deeply, while MergeFrom overlays only the non-default singular
/// values of another request and appends its tooth list.
/// </summary>
public sealed class PerformAutoDetectionRequest : pb::IMessage<PerformAutoDetectionRequest>
    , pb::IBufferMessage
{
  /// <summary>
  /// One shared parser for the type; its factory makes an empty request that the parser then fills
  /// through MergeFrom.
  /// </summary>
  private static readonly pb::MessageParser<PerformAutoDetectionRequest> _parser = new pb::MessageParser<PerformAutoDetectionRequest>(() => new PerformAutoDetectionRequest());
  private pb::UnknownFieldSet _unknownFields;
  /// <summary>
  /// Bit 1 records whether SkipPenalty was set; no other field of this message uses a presence bit.
  /// </summary>
  private int _hasBits0;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<PerformAutoDetectionRequest> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Index 0 selects the first message type of the file descriptor; the response and
    // ToothLocation read indexes 1 and 2, so these indexes must follow the descriptor's message
    // order.
    get { return global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.MultitoothsegmentationV1Reflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PerformAutoDetectionRequest() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PerformAutoDetectionRequest(PerformAutoDetectionRequest other) : this() {
    // Copying the bits keeps HasSkipPenalty identical on the copy, so an explicitly set zero
    // penalty stays set after Clone.
    _hasBits0 = other._hasBits0;
    // The nested MeshKey is cloned rather than shared, so edits to the copy's key do not reach the
    // source; a null key stays null.
    inputMeshKey_ = other.inputMeshKey_ != null ? other.inputMeshKey_.Clone() : null;
    jawType_ = other.jawType_;
    // The copy gets its own list, so adding or removing tooth ids on one request leaves the
    // other's list unchanged.
    toothIds_ = other.toothIds_.Clone();
    cacheControl_ = other.cacheControl_;
    skipPenalty_ = other.skipPenalty_;
    segmentationContext_ = other.segmentationContext_;
    // Unknown fields are carried over as well, so a cloned request re-serializes with the same
    // unrecognized data as the source.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PerformAutoDetectionRequest Clone() {
    return new PerformAutoDetectionRequest(this);
  }

  /// <summary>Field number for the "input_mesh_key" field.</summary>
  public const int InputMeshKeyFieldNumber = 1;
  private global::Solveren.Rpc.MeshKey inputMeshKey_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.MeshKey InputMeshKey {
    get { return inputMeshKey_; }
    set {
      inputMeshKey_ = value;
    }
  }

  /// <summary>Field number for the "jaw_type" field.</summary>
  public const int JawTypeFieldNumber = 2;
  /// <summary>
  /// Unspecified is the default, and a value equal to it is neither written, hashed nor merged, so
  /// a receiver cannot tell an explicit Unspecified from a missing field.
  /// </summary>
  private global::Solveren.Rpc.Ai.Segmentation.Common.JawType jawType_ = global::Solveren.Rpc.Ai.Segmentation.Common.JawType.Unspecified;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.Ai.Segmentation.Common.JawType JawType {
    get { return jawType_; }
    set {
      jawType_ = value;
    }
  }

  /// <summary>Field number for the "tooth_ids" field.</summary>
  public const int ToothIdsFieldNumber = 3;
  /// <summary>
  /// Tag 26 is field 3 with wire type 2 ((3 &lt;&lt; 3) | 2), a length-delimited entry; the same
  /// codec writes, sizes and reads every ToothNumber in the list.
  /// </summary>
  private static readonly pb::FieldCodec<global::Solveren.Rpc.ToothNumber> _repeated_toothIds_codec
      = pb::FieldCodec.ForMessage(26, global::Solveren.Rpc.ToothNumber.Parser);
  /// <summary>
  /// The list is readonly and has no setter, so callers fill it through ToothIds rather than
  /// replacing it.
  /// </summary>
  private readonly pbc::RepeatedField<global::Solveren.Rpc.ToothNumber> toothIds_ = new pbc::RepeatedField<global::Solveren.Rpc.ToothNumber>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<global::Solveren.Rpc.ToothNumber> ToothIds {
    get { return toothIds_; }
  }

  /// <summary>Field number for the "cache_control" field.</summary>
  public const int CacheControlFieldNumber = 4;
  /// <summary>
  /// As with JawType, Default is both the starting value and the value that is skipped on write,
  /// hash and merge.
  /// </summary>
  private global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionCacheControl cacheControl_ = global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionCacheControl.Default;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionCacheControl CacheControl {
    get { return cacheControl_; }
    set {
      cacheControl_ = value;
    }
  }

  /// <summary>Field number for the "skip_penalty" field.</summary>
  public const int SkipPenaltyFieldNumber = 5;
  /// <summary>
  /// Value the getter reports while the presence bit is clear.
  /// </summary>
  private readonly static float SkipPenaltyDefaultValue = 0F;

  private float skipPenalty_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float SkipPenalty {
    // Returns the default while bit 1 is clear, even when skipPenalty_ still holds a number left
    // from before ClearSkipPenalty.
    get { if ((_hasBits0 & 1) != 0) { return skipPenalty_; } else { return SkipPenaltyDefaultValue; } }
    set {
      // Setting marks presence even for 0F, so HasSkipPenalty becomes true and the zero is
      // serialized.
      _hasBits0 |= 1;
      skipPenalty_ = value;
    }
  }
  /// <summary>Gets whether the "skip_penalty" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasSkipPenalty {
    get { return (_hasBits0 & 1) != 0; }
  }
  /// <summary>Clears the value of the "skip_penalty" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearSkipPenalty() {
    // Only the presence bit is cleared; the stored number stays in skipPenalty_ but the getter
    // hides it.
    _hasBits0 &= ~1;
  }

  /// <summary>Field number for the "segmentation_context" field.</summary>
  public const int SegmentationContextFieldNumber = 6;
  /// <summary>
  /// Starts at Default; like the other enums here, only a non-default value reaches the wire.
  /// </summary>
  private global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentationContext segmentationContext_ = global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentationContext.Default;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentationContext SegmentationContext {
    get { return segmentationContext_; }
    set {
      segmentationContext_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    // The as cast yields null for any other type, which the typed overload then rejects.
    return Equals(other as PerformAutoDetectionRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(PerformAutoDetectionRequest other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // object.Equals treats two null keys as equal and a null against a non-null key as different
    // before calling the key's own Equals.
    if (!object.Equals(InputMeshKey, other.InputMeshKey)) return false;
    if (JawType != other.JawType) return false;
    if(!toothIds_.Equals(other.toothIds_)) return false;
    if (CacheControl != other.CacheControl) return false;
    // Compares the floats by bit pattern, so NaN with identical bits counts as equal while 0.0 and
    // -0.0 differ; the getter is used, so an unset penalty compares as 0.
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(SkipPenalty, other.SkipPenalty)) return false;
    if (SegmentationContext != other.SegmentationContext) return false;
    // Static object.Equals, so two requests without unknown fields (both null) are equal here.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    // Starts at 1 and XORs in each part; singular fields only contribute when they differ from
    // their default or are present.
    int hash = 1;
    if (inputMeshKey_ != null) hash ^= InputMeshKey.GetHashCode();
    if (JawType != global::Solveren.Rpc.Ai.Segmentation.Common.JawType.Unspecified) hash ^= JawType.GetHashCode();
    hash ^= toothIds_.GetHashCode();
    if (CacheControl != global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionCacheControl.Default) hash ^= CacheControl.GetHashCode();
    // The hash depends on presence, so a request with an explicitly set 0 penalty hashes
    // differently from one where it is unset.
    if (HasSkipPenalty) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(SkipPenalty);
    if (SegmentationContext != global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentationContext.Default) hash ^= SegmentationContext.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    // Produces the JSON diagnostic form of the message, meant for logs and debugging.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // WriteRawMessage routes into InternalWriteTo through the IBufferMessage interface.
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Tag 10 is field 1 with wire type 2 ((1 << 3) | 2), followed by the key's length and bytes.
    if (inputMeshKey_ != null) {
      output.WriteRawTag(10);
      output.WriteMessage(InputMeshKey);
    }
    if (JawType != global::Solveren.Rpc.Ai.Segmentation.Common.JawType.Unspecified) {
      // Tag 16 is field 2 as a varint ((2 << 3) | 0).
      output.WriteRawTag(16);
      output.WriteEnum((int) JawType);
    }
    // Writes one tag-26 entry per element and nothing for an empty list.
    toothIds_.WriteTo(ref output, _repeated_toothIds_codec);
    if (CacheControl != global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionCacheControl.Default) {
      // Tag 32 is field 4 as a varint ((4 << 3) | 0).
      output.WriteRawTag(32);
      output.WriteEnum((int) CacheControl);
    }
    if (HasSkipPenalty) {
      // Tag 45 is field 5 with wire type 5 ((5 << 3) | 5), a fixed 4-byte float.
      output.WriteRawTag(45);
      output.WriteFloat(SkipPenalty);
    }
    if (SegmentationContext != global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentationContext.Default) {
      // Tag 48 is field 6 as a varint ((6 << 3) | 0).
      output.WriteRawTag(48);
      output.WriteEnum((int) SegmentationContext);
    }
    if (_unknownFields != null) {
      // Unknown fields go last, after every known field.
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    // Must apply the same conditions as InternalWriteTo or the length prefix written for this
    // message would not match its bytes; each leading 1 is the one-byte tag, since all field
    // numbers here are below 16.
    int size = 0;
    if (inputMeshKey_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(InputMeshKey);
    }
    if (JawType != global::Solveren.Rpc.Ai.Segmentation.Common.JawType.Unspecified) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) JawType);
    }
    size += toothIds_.CalculateSize(_repeated_toothIds_codec);
    if (CacheControl != global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionCacheControl.Default) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) CacheControl);
    }
    if (HasSkipPenalty) {
      // One tag byte plus four fixed bytes of float, so a present penalty adds 5 bytes whatever
      // its value.
      size += 1 + 4;
    }
    if (SegmentationContext != global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentationContext.Default) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) SegmentationContext);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(PerformAutoDetectionRequest other) {
    // A null source leaves this request unchanged.
    if (other == null) {
      return;
    }
    // An incoming key is merged field by field into the existing one, or into a new empty key if
    // none exists, rather than replacing it.
    if (other.inputMeshKey_ != null) {
      if (inputMeshKey_ == null) {
        InputMeshKey = new global::Solveren.Rpc.MeshKey();
      }
      InputMeshKey.MergeFrom(other.InputMeshKey);
    }
    if (other.JawType != global::Solveren.Rpc.Ai.Segmentation.Common.JawType.Unspecified) {
      JawType = other.JawType;
    }
    // Appends, so merging a request with 2 ids into one with 3 leaves 5, duplicates included.
    toothIds_.Add(other.toothIds_);
    if (other.CacheControl != global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionCacheControl.Default) {
      CacheControl = other.CacheControl;
    }
    // Goes by presence rather than value, so an explicitly set 0 in the source overwrites a local
    // non-zero penalty.
    if (other.HasSkipPenalty) {
      SkipPenalty = other.SkipPenalty;
    }
    if (other.SegmentationContext != global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentationContext.Default) {
      SegmentationContext = other.SegmentationContext;
    }
    // Unknown fields of both requests are combined rather than replaced.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // ReadRawMessage drives InternalMergeFrom; parsing merges into the current contents, so
    // existing values are kept unless the input overrides them.
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // Any tag not listed below, including a known field sent with another wire type, is kept
          // as an unknown field instead of being dropped.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          // A second occurrence of field 1 in the input is merged into the same key rather than
          // starting a new one.
          if (inputMeshKey_ == null) {
            InputMeshKey = new global::Solveren.Rpc.MeshKey();
          }
          input.ReadMessage(InputMeshKey);
          break;
        }
        case 16: {
          // The integer is cast without a check, so a number missing from JawType is stored as is
          // and written back unchanged.
          JawType = (global::Solveren.Rpc.Ai.Segmentation.Common.JawType) input.ReadEnum();
          break;
        }
        case 26: {
          // Appends the decoded entries to whatever the list already holds.
          toothIds_.AddEntriesFrom(ref input, _repeated_toothIds_codec);
          break;
        }
        case 32: {
          CacheControl = (global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionCacheControl) input.ReadEnum();
          break;
        }
        case 45: {
          // Goes through the setter, so a penalty read from input sets the presence bit even when
          // it is 0.
          SkipPenalty = input.ReadFloat();
          break;
        }
        case 48: {
          SegmentationContext = (global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentationContext) input.ReadEnum();
          break;
        }
      }
    }
  }
}

/// <summary>
/// Response message holding only a repeated list of ToothLocation entries.
/// </summary>
public sealed class PerformAutoDetectionResponse : pb::IMessage<PerformAutoDetectionResponse>
    , pb::IBufferMessage
{
  /// <summary>
  /// Shared parser creating empty responses for the library to fill.
  /// </summary>
  private static readonly pb::MessageParser<PerformAutoDetectionResponse> _parser = new pb::MessageParser<PerformAutoDetectionResponse>(() => new PerformAutoDetectionResponse());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<PerformAutoDetectionResponse> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Index 1: the second message type in the same file descriptor.
    get { return global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.MultitoothsegmentationV1Reflection.Descriptor.MessageTypes[1]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PerformAutoDetectionResponse() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PerformAutoDetectionResponse(PerformAutoDetectionResponse other) : this() {
    // The copy gets its own list, so changes to one response's locations do not show up in the
    // other.
    toothLocations_ = other.toothLocations_.Clone();
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PerformAutoDetectionResponse Clone() {
    return new PerformAutoDetectionResponse(this);
  }

  /// <summary>Field number for the "tooth_locations" field.</summary>
  public const int ToothLocationsFieldNumber = 1;
  /// <summary>
  /// Tag 10 is field 1 with wire type 2, one length-delimited ToothLocation per entry.
  /// </summary>
  private static readonly pb::FieldCodec<global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.ToothLocation> _repeated_toothLocations_codec
      = pb::FieldCodec.ForMessage(10, global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.ToothLocation.Parser);
  private readonly pbc::RepeatedField<global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.ToothLocation> toothLocations_ = new pbc::RepeatedField<global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.ToothLocation>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.ToothLocation> ToothLocations {
    get { return toothLocations_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as PerformAutoDetectionResponse);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(PerformAutoDetectionResponse other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // List equality compares the entries in order, so the same locations in another order make the
    // responses unequal.
    if(!toothLocations_.Equals(other.toothLocations_)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    // The list's hash is mixed in unconditionally; an empty list still contributes its own hash.
    hash ^= toothLocations_.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // An empty list writes no bytes, so an empty response serializes to nothing but its unknown
    // fields.
    toothLocations_.WriteTo(ref output, _repeated_toothLocations_codec);
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    // The list reports its tag and length bytes together with the entries' sizes.
    size += toothLocations_.CalculateSize(_repeated_toothLocations_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(PerformAutoDetectionResponse other) {
    // A null source is ignored.
    if (other == null) {
      return;
    }
    // Appends the other response's locations after the existing ones, keeping duplicates.
    toothLocations_.Add(other.toothLocations_);
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // Ends when ReadTag returns 0 at the end of the input.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          // Each tag-10 occurrence appends one decoded ToothLocation.
          toothLocations_.AddEntriesFrom(ref input, _repeated_toothLocations_codec);
          break;
        }
      }
    }
  }
}

/// <summary>
/// Pairs one ToothNumber with one Vec3; both are nested messages and either may be null.
/// </summary>
public sealed class ToothLocation : pb::IMessage<ToothLocation>
    , pb::IBufferMessage
{
  /// <summary>
  /// Shared parser creating empty ToothLocation instances.
  /// </summary>
  private static readonly pb::MessageParser<ToothLocation> _parser = new pb::MessageParser<ToothLocation>(() => new ToothLocation());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<ToothLocation> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Index 2: the third message type in the same file descriptor.
    get { return global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.MultitoothsegmentationV1Reflection.Descriptor.MessageTypes[2]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ToothLocation() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ToothLocation(ToothLocation other) : this() {
    // Both nested messages are cloned when present, so the copy shares no mutable parts with the
    // source.
    toothId_ = other.toothId_ != null ? other.toothId_.Clone() : null;
    location_ = other.location_ != null ? other.location_.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ToothLocation Clone() {
    return new ToothLocation(this);
  }

  /// <summary>Field number for the "tooth_id" field.</summary>
  public const int ToothIdFieldNumber = 1;
  /// <summary>
  /// Null until set or read; a null id is left off the wire.
  /// </summary>
  private global::Solveren.Rpc.ToothNumber toothId_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.ToothNumber ToothId {
    get { return toothId_; }
    set {
      toothId_ = value;
    }
  }

  /// <summary>Field number for the "location" field.</summary>
  public const int LocationFieldNumber = 2;
  /// <summary>
  /// Null until set or read; a null location is left off the wire.
  /// </summary>
  private global::Solveren.Rpc.Vec3 location_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.Vec3 Location {
    get { return location_; }
    set {
      location_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as ToothLocation);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(ToothLocation other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Null-aware comparison: two missing ids are equal, a missing and a present one are not.
    if (!object.Equals(ToothId, other.ToothId)) return false;
    if (!object.Equals(Location, other.Location)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    // Only present nested messages contribute to the hash.
    if (toothId_ != null) hash ^= ToothId.GetHashCode();
    if (location_ != null) hash ^= Location.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (toothId_ != null) {
      // Tag 10 is field 1 with wire type 2, the nested ToothNumber as a length-delimited message.
      output.WriteRawTag(10);
      output.WriteMessage(ToothId);
    }
    if (location_ != null) {
      // Tag 18 is field 2 with wire type 2 ((2 << 3) | 2), the nested Vec3.
      output.WriteRawTag(18);
      output.WriteMessage(Location);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    // Same presence checks as InternalWriteTo, one tag byte plus the length-prefixed size of each
    // nested message.
    if (toothId_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(ToothId);
    }
    if (location_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Location);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(ToothLocation other) {
    if (other == null) {
      return;
    }
    // An incoming id is merged into the existing one, or into a fresh empty one, instead of
    // replacing the reference.
    if (other.toothId_ != null) {
      if (toothId_ == null) {
        ToothId = new global::Solveren.Rpc.ToothNumber();
      }
      ToothId.MergeFrom(other.ToothId);
    }
    // Same treatment for the location: merged field by field into the existing Vec3 or a new one.
    if (other.location_ != null) {
      if (location_ == null) {
        Location = new global::Solveren.Rpc.Vec3();
      }
      Location.MergeFrom(other.Location);
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    // Unknown tags are stored in _unknownFields so they are written back out.
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          // A repeated field 1 in the input merges into the same ToothNumber.
          if (toothId_ == null) {
            ToothId = new global::Solveren.Rpc.ToothNumber();
          }
          input.ReadMessage(ToothId);
          break;
        }
        case 18: {
          // Likewise, repeated field 2 entries are merged into one Vec3.
          if (location_ == null) {
            Location = new global::Solveren.Rpc.Vec3();
          }
          input.ReadMessage(Location);
          break;
        }
      }
    }
  }
}

#endregion

}

#endregion Designer generated code
