/*
 * Defines a protocol buffer request message that carries an Iid sub-message, IprSettings, three
 * enum settings, and five lists of restorative objects, tooth numbers and interval restrictions.
 * Bytes come in through Parser or MergeFrom(CodedInputStream), which go to InternalMergeFrom. That
 * method reads tags until the input ends and sends each field to its storage. Output goes out
 * through WriteTo to InternalWriteTo, and CalculateSize must apply the same presence rules so the
 * buffer size matches. Fields left at their defaults are skipped on the wire and in the hash, and
 * unrecognised tags are kept in _unknownFields so they survive a round trip.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace Solveren.Rpc.Exoortho.V1 {

/// <summary>
/// Implementing IBufferMessage lets the library's span-based write and parse paths call
/// InternalWriteTo and InternalMergeFrom directly.
/// </summary>
public sealed class PushRestorativeObjectsRequest : pb::IMessage<PushRestorativeObjectsRequest>
    , pb::IBufferMessage
{
  /// <summary>
  /// Each parse builds a fresh, empty instance through the factory lambda and then merges the input
  /// into it, so parsed messages share no state.
  /// </summary>
  private static readonly pb::MessageParser<PushRestorativeObjectsRequest> _parser = new pb::MessageParser<PushRestorativeObjectsRequest>(() => new PushRestorativeObjectsRequest());
  /// <summary>
  /// Stays null until a tag outside the switch is read or merged in. It is written after all known
  /// fields, so unrecognised data is kept on re-serialization.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<PushRestorativeObjectsRequest> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Index 16 is this message's position in the generated file descriptor's message list, so it
    // must agree with that descriptor's message order.
    get { return global::Solveren.Rpc.Exoortho.V1.ExoorthoV1Reflection.Descriptor.MessageTypes[16]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PushRestorativeObjectsRequest() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PushRestorativeObjectsRequest(PushRestorativeObjectsRequest other) : this() {
    // Sub-messages are cloned rather than shared, and a null (absent) sub-message stays null in
    // the copy.
    iid_ = other.iid_ != null ? other.iid_.Clone() : null;
    // Clone gives a new list, and the library also clones message elements, so changing the copy's
    // lists or elements leaves the original unchanged.
    restorativeObjects_ = other.restorativeObjects_.Clone();
    nonMovableTeeth_ = other.nonMovableTeeth_.Clone();
    // Enum fields are value types, so plain assignment is already a full copy.
    engineType_ = other.engineType_;
    ipr_ = other.ipr_ != null ? other.ipr_.Clone() : null;
    archTreatmentType_ = other.archTreatmentType_;
    fiposFlow_ = other.fiposFlow_;
    attachmentPlacementRestrictedTeeth_ = other.attachmentPlacementRestrictedTeeth_.Clone();
    teethToRestore_ = other.teethToRestore_.Clone();
    intervalRestrictions_ = other.intervalRestrictions_.Clone();
    // UnknownFieldSet.Clone passes null through, so a message with no unknown fields yields a copy
    // with none.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PushRestorativeObjectsRequest Clone() {
    // Delegates to the copy constructor, so the deep copy rules live in one place.
    return new PushRestorativeObjectsRequest(this);
  }

  /// <summary>Field number for the "iid" field.</summary>
  public const int IidFieldNumber = 1;
  /// <summary>
  /// Null means the field is absent; the getter returns null rather than an empty Iid, so callers
  /// must check before reading members.
  /// </summary>
  private global::Solveren.Rpc.Restoplan.Iid iid_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.Restoplan.Iid Iid {
    get { return iid_; }
    set {
      // Setting null clears the field, after which it is neither written nor hashed.
      iid_ = value;
    }
  }

  /// <summary>Field number for the "restorative_objects" field.</summary>
  public const int RestorativeObjectsFieldNumber = 2;
  /// <summary>
  /// Tag 18 is field 2 shifted left by 3 with wire type 2 (length-delimited). The same codec is
  /// used to write, size and read the list elements.
  /// </summary>
  private static readonly pb::FieldCodec<global::Solveren.Rpc.Restoplan.RestorativeObject> _repeated_restorativeObjects_codec
      = pb::FieldCodec.ForMessage(18, global::Solveren.Rpc.Restoplan.RestorativeObject.Parser);
  /// <summary>
  /// Readonly with a getter only: the list is never null, and callers change it in place with Add
  /// or Clear instead of replacing it.
  /// </summary>
  private readonly pbc::RepeatedField<global::Solveren.Rpc.Restoplan.RestorativeObject> restorativeObjects_ = new pbc::RepeatedField<global::Solveren.Rpc.Restoplan.RestorativeObject>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<global::Solveren.Rpc.Restoplan.RestorativeObject> RestorativeObjects {
    get { return restorativeObjects_; }
  }

  /// <summary>Field number for the "non_movable_teeth" field.</summary>
  public const int NonMovableTeethFieldNumber = 3;
  /// <summary>
  /// Tag 26 = 3 &lt;&lt; 3 | 2, a length-delimited message for each listed tooth.
  /// </summary>
  private static readonly pb::FieldCodec<global::Solveren.Rpc.Exoortho.V1.ToothNumber> _repeated_nonMovableTeeth_codec
      = pb::FieldCodec.ForMessage(26, global::Solveren.Rpc.Exoortho.V1.ToothNumber.Parser);
  private readonly pbc::RepeatedField<global::Solveren.Rpc.Exoortho.V1.ToothNumber> nonMovableTeeth_ = new pbc::RepeatedField<global::Solveren.Rpc.Exoortho.V1.ToothNumber>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<global::Solveren.Rpc.Exoortho.V1.ToothNumber> NonMovableTeeth {
    get { return nonMovableTeeth_; }
  }

  /// <summary>Field number for the "engine_type" field.</summary>
  public const int EngineTypeFieldNumber = 4;
  /// <summary>
  /// UNSPECIFIED is the default and means absent: it is not written, not hashed, and not copied by
  /// MergeFrom.
  /// </summary>
  private global::Solveren.Rpc.Exoortho.V1.FiposEngineProductType engineType_ = global::Solveren.Rpc.Exoortho.V1.FiposEngineProductType.FIPOS_PRODUCT_UNSPECIFIED;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.Exoortho.V1.FiposEngineProductType EngineType {
    get { return engineType_; }
    set {
      // No validation: any value, including numbers the enum doesn't name that were cast from the
      // wire, is stored as is.
      engineType_ = value;
    }
  }

  /// <summary>Field number for the "ipr" field.</summary>
  public const int IprFieldNumber = 5;
  /// <summary>
  /// Null means absent, following the same rules as iid_.
  /// </summary>
  private global::Solveren.Rpc.Exoortho.V1.IprSettings ipr_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.Exoortho.V1.IprSettings Ipr {
    get { return ipr_; }
    set {
      ipr_ = value;
    }
  }

  /// <summary>Field number for the "arch_treatment_type" field.</summary>
  public const int ArchTreatmentTypeFieldNumber = 6;
  /// <summary>
  /// UNSPECIFIED is the default, so a value set to it cannot be told apart from an unset one after
  /// serialization.
  /// </summary>
  private global::Solveren.Rpc.Exoortho.V1.ArchTreatmentType archTreatmentType_ = global::Solveren.Rpc.Exoortho.V1.ArchTreatmentType.ARCH_TREATMENT_TYPE_UNSPECIFIED;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.Exoortho.V1.ArchTreatmentType ArchTreatmentType {
    get { return archTreatmentType_; }
    set {
      archTreatmentType_ = value;
    }
  }

  /// <summary>Field number for the "fipos_flow" field.</summary>
  public const int FiposFlowFieldNumber = 7;
  /// <summary>
  /// The default here is FIPOS_FLOW_NORMAL. Setting NORMAL therefore writes nothing, and MergeFrom
  /// never copies NORMAL over another value.
  /// </summary>
  private global::Solveren.Rpc.Exoortho.V1.FiposFlow fiposFlow_ = global::Solveren.Rpc.Exoortho.V1.FiposFlow.FIPOS_FLOW_NORMAL;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.Exoortho.V1.FiposFlow FiposFlow {
    get { return fiposFlow_; }
    set {
      fiposFlow_ = value;
    }
  }

  /// <summary>Field number for the "attachment_placement_restricted_teeth" field.</summary>
  public const int AttachmentPlacementRestrictedTeethFieldNumber = 8;
  /// <summary>
  /// Tag 66 = 8 &lt;&lt; 3 | 2.
  /// </summary>
  private static readonly pb::FieldCodec<global::Solveren.Rpc.Exoortho.V1.ToothNumber> _repeated_attachmentPlacementRestrictedTeeth_codec
      = pb::FieldCodec.ForMessage(66, global::Solveren.Rpc.Exoortho.V1.ToothNumber.Parser);
  private readonly pbc::RepeatedField<global::Solveren.Rpc.Exoortho.V1.ToothNumber> attachmentPlacementRestrictedTeeth_ = new pbc::RepeatedField<global::Solveren.Rpc.Exoortho.V1.ToothNumber>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<global::Solveren.Rpc.Exoortho.V1.ToothNumber> AttachmentPlacementRestrictedTeeth {
    get { return attachmentPlacementRestrictedTeeth_; }
  }

  /// <summary>Field number for the "teeth_to_restore" field.</summary>
  public const int TeethToRestoreFieldNumber = 9;
  /// <summary>
  /// Tag 74 = 9 &lt;&lt; 3 | 2.
  /// </summary>
  private static readonly pb::FieldCodec<global::Solveren.Rpc.Exoortho.V1.ToothNumber> _repeated_teethToRestore_codec
      = pb::FieldCodec.ForMessage(74, global::Solveren.Rpc.Exoortho.V1.ToothNumber.Parser);
  private readonly pbc::RepeatedField<global::Solveren.Rpc.Exoortho.V1.ToothNumber> teethToRestore_ = new pbc::RepeatedField<global::Solveren.Rpc.Exoortho.V1.ToothNumber>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<global::Solveren.Rpc.Exoortho.V1.ToothNumber> TeethToRestore {
    get { return teethToRestore_; }
  }

  /// <summary>Field number for the "interval_restrictions" field.</summary>
  public const int IntervalRestrictionsFieldNumber = 10;
  /// <summary>
  /// Tag 82 = 10 &lt;&lt; 3 | 2, a length-delimited IntervalRestriction per element.
  /// </summary>
  private static readonly pb::FieldCodec<global::Solveren.Rpc.Exoortho.V1.IntervalRestriction> _repeated_intervalRestrictions_codec
      = pb::FieldCodec.ForMessage(82, global::Solveren.Rpc.Exoortho.V1.IntervalRestriction.Parser);
  private readonly pbc::RepeatedField<global::Solveren.Rpc.Exoortho.V1.IntervalRestriction> intervalRestrictions_ = new pbc::RepeatedField<global::Solveren.Rpc.Exoortho.V1.IntervalRestriction>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<global::Solveren.Rpc.Exoortho.V1.IntervalRestriction> IntervalRestrictions {
    get { return intervalRestrictions_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    // A null or other-typed argument becomes null through "as", and the typed overload returns
    // false for it.
    return Equals(other as PushRestorativeObjectsRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(PushRestorativeObjectsRequest other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // object.Equals counts two nulls as equal and one null as unequal; otherwise it uses Iid's own
    // value equality.
    if (!object.Equals(Iid, other.Iid)) return false;
    // RepeatedField equality compares element by element in order, so the same items in a
    // different order are unequal.
    if(!restorativeObjects_.Equals(other.restorativeObjects_)) return false;
    if(!nonMovableTeeth_.Equals(other.nonMovableTeeth_)) return false;
    if (EngineType != other.EngineType) return false;
    if (!object.Equals(Ipr, other.Ipr)) return false;
    if (ArchTreatmentType != other.ArchTreatmentType) return false;
    if (FiposFlow != other.FiposFlow) return false;
    if(!attachmentPlacementRestrictedTeeth_.Equals(other.attachmentPlacementRestrictedTeeth_)) return false;
    if(!teethToRestore_.Equals(other.teethToRestore_)) return false;
    if(!intervalRestrictions_.Equals(other.intervalRestrictions_)) return false;
    // Two messages with no unknown fields hold null here, and static Equals counts that as equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    // Fields at their default are skipped, matching the serialization rules, so equal messages
    // hash the same. XOR means field order does not affect the result.
    if (iid_ != null) hash ^= Iid.GetHashCode();
    hash ^= restorativeObjects_.GetHashCode();
    hash ^= nonMovableTeeth_.GetHashCode();
    // Only non-default enum values add to the hash, so an unset EngineType and one set to
    // UNSPECIFIED give the same hash.
    if (EngineType != global::Solveren.Rpc.Exoortho.V1.FiposEngineProductType.FIPOS_PRODUCT_UNSPECIFIED) hash ^= EngineType.GetHashCode();
    if (ipr_ != null) hash ^= Ipr.GetHashCode();
    if (ArchTreatmentType != global::Solveren.Rpc.Exoortho.V1.ArchTreatmentType.ARCH_TREATMENT_TYPE_UNSPECIFIED) hash ^= ArchTreatmentType.GetHashCode();
    if (FiposFlow != global::Solveren.Rpc.Exoortho.V1.FiposFlow.FIPOS_FLOW_NORMAL) hash ^= FiposFlow.GetHashCode();
    hash ^= attachmentPlacementRestrictedTeeth_.GetHashCode();
    hash ^= teethToRestore_.GetHashCode();
    hash ^= intervalRestrictions_.GetHashCode();
    // A null unknown-field set adds nothing.
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    // Produces the library's JSON diagnostic form, which is meant for logging rather than for
    // parsing back.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // WriteRawMessage sends the write to InternalWriteTo through the IBufferMessage path.
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Fields are written in ascending field-number order. Tag 10 = 1 << 3 | 2, followed by the
    // length prefix and the body.
    if (iid_ != null) {
      output.WriteRawTag(10);
      output.WriteMessage(Iid);
    }
    // An empty list writes nothing. A non-empty one writes tag 18 and a length-prefixed body for
    // each element.
    restorativeObjects_.WriteTo(ref output, _repeated_restorativeObjects_codec);
    nonMovableTeeth_.WriteTo(ref output, _repeated_nonMovableTeeth_codec);
    // Tag 32 = 4 << 3 | 0, a varint. The enum is written as its integer value.
    if (EngineType != global::Solveren.Rpc.Exoortho.V1.FiposEngineProductType.FIPOS_PRODUCT_UNSPECIFIED) {
      output.WriteRawTag(32);
      output.WriteEnum((int) EngineType);
    }
    if (ipr_ != null) {
      output.WriteRawTag(42);
      output.WriteMessage(Ipr);
    }
    if (ArchTreatmentType != global::Solveren.Rpc.Exoortho.V1.ArchTreatmentType.ARCH_TREATMENT_TYPE_UNSPECIFIED) {
      output.WriteRawTag(48);
      output.WriteEnum((int) ArchTreatmentType);
    }
    // Tag 56 = 7 << 3 | 0. It is skipped when the value equals NORMAL, this field's default.
    if (FiposFlow != global::Solveren.Rpc.Exoortho.V1.FiposFlow.FIPOS_FLOW_NORMAL) {
      output.WriteRawTag(56);
      output.WriteEnum((int) FiposFlow);
    }
    attachmentPlacementRestrictedTeeth_.WriteTo(ref output, _repeated_attachmentPlacementRestrictedTeeth_codec);
    teethToRestore_.WriteTo(ref output, _repeated_teethToRestore_codec);
    intervalRestrictions_.WriteTo(ref output, _repeated_intervalRestrictions_codec);
    // Unknown fields go last, in the byte form in which they were read.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    // Must follow InternalWriteTo's conditions exactly; if they drift, the computed size will not
    // match the bytes written. Each tag here is below 128, so it takes one byte, which is the "1
    // +".
    int size = 0;
    if (iid_ != null) {
      // ComputeMessageSize includes the length prefix. An Iid whose body is 5 bytes costs 1 tag +
      // 1 length byte + 5 = 7 bytes.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Iid);
    }
    size += restorativeObjects_.CalculateSize(_repeated_restorativeObjects_codec);
    size += nonMovableTeeth_.CalculateSize(_repeated_nonMovableTeeth_codec);
    if (EngineType != global::Solveren.Rpc.Exoortho.V1.FiposEngineProductType.FIPOS_PRODUCT_UNSPECIFIED) {
      // A varint enum costs 1 byte for values 0 to 127, and negative values take 10 bytes.
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) EngineType);
    }
    if (ipr_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Ipr);
    }
    if (ArchTreatmentType != global::Solveren.Rpc.Exoortho.V1.ArchTreatmentType.ARCH_TREATMENT_TYPE_UNSPECIFIED) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ArchTreatmentType);
    }
    if (FiposFlow != global::Solveren.Rpc.Exoortho.V1.FiposFlow.FIPOS_FLOW_NORMAL) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) FiposFlow);
    }
    size += attachmentPlacementRestrictedTeeth_.CalculateSize(_repeated_attachmentPlacementRestrictedTeeth_codec);
    size += teethToRestore_.CalculateSize(_repeated_teethToRestore_codec);
    size += intervalRestrictions_.CalculateSize(_repeated_intervalRestrictions_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(PushRestorativeObjectsRequest other) {
    // Merging null is a no-op rather than an error.
    if (other == null) {
      return;
    }
    // Sub-messages are merged field by field into the existing one rather than replaced, and an
    // empty Iid is created first if this side has none.
    if (other.iid_ != null) {
      if (iid_ == null) {
        Iid = new global::Solveren.Rpc.Restoplan.Iid();
      }
      Iid.MergeFrom(other.Iid);
    }
    // Lists are concatenated without removing duplicates: 2 entries here plus 3 in other leaves 5.
    restorativeObjects_.Add(other.restorativeObjects_);
    nonMovableTeeth_.Add(other.nonMovableTeeth_);
    // Only a non-default value in other overrides this one, so a merge can never reset a field
    // back to UNSPECIFIED.
    if (other.EngineType != global::Solveren.Rpc.Exoortho.V1.FiposEngineProductType.FIPOS_PRODUCT_UNSPECIFIED) {
      EngineType = other.EngineType;
    }
    if (other.ipr_ != null) {
      if (ipr_ == null) {
        Ipr = new global::Solveren.Rpc.Exoortho.V1.IprSettings();
      }
      Ipr.MergeFrom(other.Ipr);
    }
    if (other.ArchTreatmentType != global::Solveren.Rpc.Exoortho.V1.ArchTreatmentType.ARCH_TREATMENT_TYPE_UNSPECIFIED) {
      ArchTreatmentType = other.ArchTreatmentType;
    }
    if (other.FiposFlow != global::Solveren.Rpc.Exoortho.V1.FiposFlow.FIPOS_FLOW_NORMAL) {
      FiposFlow = other.FiposFlow;
    }
    attachmentPlacementRestrictedTeeth_.Add(other.attachmentPlacementRestrictedTeeth_);
    teethToRestore_.Add(other.teethToRestore_);
    intervalRestrictions_.Add(other.intervalRestrictions_);
    // Unknown fields from both sides are combined, and the result stays null if both were null.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // ReadRawMessage sends parsing to InternalMergeFrom, which merges into existing contents
    // rather than clearing them first.
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of the input or the current length limit, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Unrecognised tags, including a known field number that arrives with an unexpected wire
          // type, are stored, not dropped.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        // If tag 10 appears more than once, each occurrence merges into the same Iid instead of
        // replacing it.
        case 10: {
          if (iid_ == null) {
            Iid = new global::Solveren.Rpc.Restoplan.Iid();
          }
          input.ReadMessage(Iid);
          break;
        }
        case 18: {
          // Each tag 18 adds one element, so elements can arrive interleaved with other fields and
          // still be appended in the order they arrive.
          restorativeObjects_.AddEntriesFrom(ref input, _repeated_restorativeObjects_codec);
          break;
        }
        case 26: {
          nonMovableTeeth_.AddEntriesFrom(ref input, _repeated_nonMovableTeeth_codec);
          break;
        }
        case 32: {
          // If an enum tag repeats, the last value read wins.
          EngineType = (global::Solveren.Rpc.Exoortho.V1.FiposEngineProductType) input.ReadEnum();
          break;
        }
        case 42: {
          if (ipr_ == null) {
            Ipr = new global::Solveren.Rpc.Exoortho.V1.IprSettings();
          }
          // Like Iid, repeated occurrences of tag 42 merge into one IprSettings.
          input.ReadMessage(Ipr);
          break;
        }
        case 48: {
          ArchTreatmentType = (global::Solveren.Rpc.Exoortho.V1.ArchTreatmentType) input.ReadEnum();
          break;
        }
        case 56: {
          FiposFlow = (global::Solveren.Rpc.Exoortho.V1.FiposFlow) input.ReadEnum();
          break;
        }
        case 66: {
          attachmentPlacementRestrictedTeeth_.AddEntriesFrom(ref input, _repeated_attachmentPlacementRestrictedTeeth_codec);
          break;
        }
        case 74: {
          teethToRestore_.AddEntriesFrom(ref input, _repeated_teethToRestore_codec);
          break;
        }
        case 82: {
          // Appends to any intervals already present, which is how MergeFrom on a filled message
          // concatenates lists.
          intervalRestrictions_.AddEntriesFrom(ref input, _repeated_intervalRestrictions_codec);
          break;
        }
      }
    }
  }
}

}
