/*
 * Carries three mesh-key submessages, one ToothInfo submessage and a set of float, double, int and
 * bool scalars as a Protocol Buffers message, and converts them to and from the wire format. Each
 * field has a field-number constant, a backing field and a plain property. Writing goes from
 * WriteTo to InternalWriteTo, and parsing goes from MergeFrom(CodedInputStream) to
 * InternalMergeFrom. CalculateSize must give exactly the byte count that InternalWriteTo writes. A
 * null submessage or a scalar at its default value counts as absent: it is not written, sized,
 * hashed or merged, and unrecognised tags are kept in _unknownFields.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Solveren.Rpc.Dentalbase.Crowndesign.V1 {

  #region Messages
  public sealed partial class CrownAdaptationRequest : pb::IMessage<CrownAdaptationRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// The factory gives the parser a fresh empty instance for each parse, so parsed messages never
    /// share state with each other.
    /// </summary>
    private static readonly pb::MessageParser<CrownAdaptationRequest> _parser = new pb::MessageParser<CrownAdaptationRequest>(() => new CrownAdaptationRequest());
    /// <summary>
    /// Holds fields whose tags InternalMergeFrom did not recognise, so they survive a parse and
    /// rewrite unchanged. It stays null until the first such tag arrives.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CrownAdaptationRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 5 ties this class to the sixth message type in the reflection descriptor, so the
      // message declarations there must stay in the same order.
      get { return global::Solveren.Rpc.Dentalbase.Crowndesign.V1.CrowndesignV1Reflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CrownAdaptationRequest() {
      // OnConstruction is a partial method; if no other part of the class implements it, the
      // language drops this call.
      OnConstruction();
    }

    partial void OnConstruction();

    /// <summary>
    /// Makes a deep copy: it clones each submessage, or keeps null when the source has none, copies
    /// the scalars by value and clones the unknown fields. Changing the copy therefore never
    /// touches the source.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CrownAdaptationRequest(CrownAdaptationRequest other) : this() {
      modelMeshKey_ = other.modelMeshKey_ != null ? other.modelMeshKey_.Clone() : null;
      adaptationMeshKey_ = other.adaptationMeshKey_ != null ? other.adaptationMeshKey_.Clone() : null;
      toothInfo_ = other.toothInfo_ != null ? other.toothInfo_.Clone() : null;
      anatomicMinThickness_ = other.anatomicMinThickness_;
      flags_ = other.flags_;
      enforceDrawNowAfterEachChanged_ = other.enforceDrawNowAfterEachChanged_;
      doColoring_ = other.doColoring_;
      minimumThicknessMeshKey_ = other.minimumThicknessMeshKey_ != null ? other.minimumThicknessMeshKey_.Clone() : null;
      dontExpandModelsBeforeAdaptation_ = other.dontExpandModelsBeforeAdaptation_;
      aboveCavityWeight_ = other.aboveCavityWeight_;
      holdThreshold_ = other.holdThreshold_;
      advancedSnapToPrepLine_ = other.advancedSnapToPrepLine_;
      isCalculationDataRequested_ = other.isCalculationDataRequested_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CrownAdaptationRequest Clone() {
      // Delegates to the copy constructor, so Clone and that constructor stay deep copies.
      return new CrownAdaptationRequest(this);
    }

    /// <summary>
    /// The field-number constants must match the numbers encoded in the tags used by
    /// InternalWriteTo and InternalMergeFrom: a tag is the field number shifted left three bits,
    /// combined with the wire type.
    /// </summary>
    public const int ModelMeshKeyFieldNumber = 1;
    private global::Solveren.Rpc.MeshKey modelMeshKey_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Solveren.Rpc.MeshKey ModelMeshKey {
      get { return modelMeshKey_; }
      // The setters of the submessage properties store any value, including null; null means the
      // field is absent and is left out when writing.
      set {
        modelMeshKey_ = value;
      }
    }

    public const int AdaptationMeshKeyFieldNumber = 2;
    private global::Solveren.Rpc.MeshKey adaptationMeshKey_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Solveren.Rpc.MeshKey AdaptationMeshKey {
      get { return adaptationMeshKey_; }
      set {
        adaptationMeshKey_ = value;
      }
    }

    public const int ToothInfoFieldNumber = 3;
    private global::Solveren.Rpc.Dentalbase.Crowndesign.V1.ToothInfo toothInfo_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Solveren.Rpc.Dentalbase.Crowndesign.V1.ToothInfo ToothInfo {
      get { return toothInfo_; }
      set {
        toothInfo_ = value;
      }
    }

    public const int AnatomicMinThicknessFieldNumber = 4;
    private float anatomicMinThickness_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float AnatomicMinThickness {
      get { return anatomicMinThickness_; }
      set {
        anatomicMinThickness_ = value;
      }
    }

    public const int FlagsFieldNumber = 5;
    private int flags_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Flags {
      get { return flags_; }
      set {
        flags_ = value;
      }
    }

    public const int EnforceDrawNowAfterEachChangedFieldNumber = 6;
    private bool enforceDrawNowAfterEachChanged_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool EnforceDrawNowAfterEachChanged {
      get { return enforceDrawNowAfterEachChanged_; }
      set {
        enforceDrawNowAfterEachChanged_ = value;
      }
    }

    public const int DoColoringFieldNumber = 7;
    private bool doColoring_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool DoColoring {
      get { return doColoring_; }
      set {
        doColoring_ = value;
      }
    }

    public const int MinimumThicknessMeshKeyFieldNumber = 8;
    private global::Solveren.Rpc.MeshKey minimumThicknessMeshKey_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Solveren.Rpc.MeshKey MinimumThicknessMeshKey {
      get { return minimumThicknessMeshKey_; }
      set {
        minimumThicknessMeshKey_ = value;
      }
    }

    public const int DontExpandModelsBeforeAdaptationFieldNumber = 9;
    private bool dontExpandModelsBeforeAdaptation_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool DontExpandModelsBeforeAdaptation {
      get { return dontExpandModelsBeforeAdaptation_; }
      set {
        dontExpandModelsBeforeAdaptation_ = value;
      }
    }

    public const int AboveCavityWeightFieldNumber = 10;
    private float aboveCavityWeight_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float AboveCavityWeight {
      get { return aboveCavityWeight_; }
      set {
        aboveCavityWeight_ = value;
      }
    }

    public const int HoldThresholdFieldNumber = 11;
    private double holdThreshold_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double HoldThreshold {
      get { return holdThreshold_; }
      set {
        holdThreshold_ = value;
      }
    }

    public const int AdvancedSnapToPrepLineFieldNumber = 12;
    private bool advancedSnapToPrepLine_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool AdvancedSnapToPrepLine {
      get { return advancedSnapToPrepLine_; }
      set {
        advancedSnapToPrepLine_ = value;
      }
    }

    public const int IsCalculationDataRequestedFieldNumber = 13;
    private bool isCalculationDataRequested_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsCalculationDataRequested {
      get { return isCalculationDataRequested_; }
      set {
        isCalculationDataRequested_ = value;
      }
    }

    /// <summary>
    /// Casts with as, so an argument of any other type becomes null and the typed overload returns
    /// false.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CrownAdaptationRequest);
    }

    /// <summary>
    /// Compares the fields one by one and stops at the first difference. For submessages,
    /// object.Equals treats two nulls as equal and null against non-null as unequal, then falls
    /// through to the submessage's own Equals.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CrownAdaptationRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(ModelMeshKey, other.ModelMeshKey)) return false;
      if (!object.Equals(AdaptationMeshKey, other.AdaptationMeshKey)) return false;
      if (!object.Equals(ToothInfo, other.ToothInfo)) return false;
      // Floats and doubles are compared by their bit patterns, not with ==. So two NaNs with the
      // same bits are equal, while 0.0 and -0.0 are not.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(AnatomicMinThickness, other.AnatomicMinThickness)) return false;
      if (Flags != other.Flags) return false;
      if (EnforceDrawNowAfterEachChanged != other.EnforceDrawNowAfterEachChanged) return false;
      if (DoColoring != other.DoColoring) return false;
      if (!object.Equals(MinimumThicknessMeshKey, other.MinimumThicknessMeshKey)) return false;
      if (DontExpandModelsBeforeAdaptation != other.DontExpandModelsBeforeAdaptation) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(AboveCavityWeight, other.AboveCavityWeight)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(HoldThreshold, other.HoldThreshold)) return false;
      if (AdvancedSnapToPrepLine != other.AdvancedSnapToPrepLine) return false;
      if (IsCalculationDataRequested != other.IsCalculationDataRequested) return false;
      // Unknown fields take part in equality, so two messages with the same known fields but
      // different unrecognised data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each field that is not null and not at its default. A
    /// request with every field default and no unknown fields therefore hashes to 1.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (modelMeshKey_ != null) hash ^= ModelMeshKey.GetHashCode();
      if (adaptationMeshKey_ != null) hash ^= AdaptationMeshKey.GetHashCode();
      if (toothInfo_ != null) hash ^= ToothInfo.GetHashCode();
      // The guard uses !=, which is false for -0.0, so -0.0 adds nothing to the hash. This stays
      // consistent with Equals, because unequal messages may share a hash.
      if (AnatomicMinThickness != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(AnatomicMinThickness);
      if (Flags != 0) hash ^= Flags.GetHashCode();
      if (EnforceDrawNowAfterEachChanged != false) hash ^= EnforceDrawNowAfterEachChanged.GetHashCode();
      if (DoColoring != false) hash ^= DoColoring.GetHashCode();
      if (minimumThicknessMeshKey_ != null) hash ^= MinimumThicknessMeshKey.GetHashCode();
      if (DontExpandModelsBeforeAdaptation != false) hash ^= DontExpandModelsBeforeAdaptation.GetHashCode();
      if (AboveCavityWeight != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(AboveCavityWeight);
      if (HoldThreshold != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(HoldThreshold);
      if (AdvancedSnapToPrepLine != false) hash ^= AdvancedSnapToPrepLine.GetHashCode();
      if (IsCalculationDataRequested != false) hash ^= IsCalculationDataRequested.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Renders the message as diagnostic JSON through the library's JsonFormatter.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// WriteRawMessage sets up a write context and then calls the InternalWriteTo below.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    /// <summary>
    /// Writes the fields in ascending field-number order and skips each absent one, so an
    /// all-default request writes only its unknown fields. For submessages, WriteMessage puts a
    /// length prefix before the bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (modelMeshKey_ != null) {
        // Tag 10 is field 1 with wire type 2 (length-delimited): 1 shifted left three bits is 8,
        // plus 2 gives 10. Tags 18, 26 and 66 give fields 2, 3 and 8 in the same way.
        output.WriteRawTag(10);
        output.WriteMessage(ModelMeshKey);
      }
      if (adaptationMeshKey_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(AdaptationMeshKey);
      }
      if (toothInfo_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(ToothInfo);
      }
      // Because -0.0 != 0F is false, a thickness of -0.0 is not written, and a reader sees 0.
      if (AnatomicMinThickness != 0F) {
        // Tag 37 is field 4 with wire type 5 (fixed 32-bit): 32 plus 5. Tag 85 gives field 10 in
        // the same way: 80 plus 5.
        output.WriteRawTag(37);
        output.WriteFloat(AnatomicMinThickness);
      }
      if (Flags != 0) {
        // Tag 40 is field 5 with wire type 0 (varint). WriteInt32 sign-extends negative values, so
        // any negative Flags value takes ten bytes.
        output.WriteRawTag(40);
        output.WriteInt32(Flags);
      }
      if (EnforceDrawNowAfterEachChanged != false) {
        output.WriteRawTag(48);
        output.WriteBool(EnforceDrawNowAfterEachChanged);
      }
      if (DoColoring != false) {
        output.WriteRawTag(56);
        output.WriteBool(DoColoring);
      }
      if (minimumThicknessMeshKey_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(MinimumThicknessMeshKey);
      }
      if (DontExpandModelsBeforeAdaptation != false) {
        output.WriteRawTag(72);
        output.WriteBool(DontExpandModelsBeforeAdaptation);
      }
      if (AboveCavityWeight != 0F) {
        output.WriteRawTag(85);
        output.WriteFloat(AboveCavityWeight);
      }
      if (HoldThreshold != 0D) {
        // Tag 89 is field 11 with wire type 1 (fixed 64-bit): 88 plus 1, followed by eight bytes.
        output.WriteRawTag(89);
        output.WriteDouble(HoldThreshold);
      }
      if (AdvancedSnapToPrepLine != false) {
        output.WriteRawTag(96);
        output.WriteBool(AdvancedSnapToPrepLine);
      }
      if (IsCalculationDataRequested != false) {
        // Tag 104 is field 13 as a varint: 13 times 8. Tag 96 is field 12 in the same way.
        output.WriteRawTag(104);
        output.WriteBool(IsCalculationDataRequested);
      }
      // Unknown fields go last, after all known fields, in the order they were read.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Must mirror InternalWriteTo check for check. If a field is added to or changed in one, it
    /// must change in the other, or the size prefixes written for this message will be wrong.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (modelMeshKey_ != null) {
        // The leading 1 is the one-byte tag; every field number here is 15 or less, so each tag
        // fits in one varint byte. ComputeMessageSize already includes the length prefix of the
        // submessage.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ModelMeshKey);
      }
      if (adaptationMeshKey_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AdaptationMeshKey);
      }
      if (toothInfo_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ToothInfo);
      }
      if (AnatomicMinThickness != 0F) {
        // A float is a fixed 4 bytes after its tag, so a non-zero thickness costs exactly 5 bytes.
        size += 1 + 4;
      }
      if (Flags != 0) {
        // A varint's size depends on its value. For example, Flags = 1 gives 1 + 1 = 2, Flags =
        // 300 gives 1 + 2 = 3, and Flags = -1 gives 1 + 10 = 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Flags);
      }
      if (EnforceDrawNowAfterEachChanged != false) {
        // A true bool is written as the single varint byte 1, so each set bool field adds 2 bytes.
        size += 1 + 1;
      }
      if (DoColoring != false) {
        size += 1 + 1;
      }
      if (minimumThicknessMeshKey_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MinimumThicknessMeshKey);
      }
      if (DontExpandModelsBeforeAdaptation != false) {
        size += 1 + 1;
      }
      if (AboveCavityWeight != 0F) {
        size += 1 + 4;
      }
      if (HoldThreshold != 0D) {
        // A double is a fixed 8 bytes, so a non-zero HoldThreshold adds 9.
        size += 1 + 8;
      }
      if (AdvancedSnapToPrepLine != false) {
        size += 1 + 1;
      }
      if (IsCalculationDataRequested != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Merges other into this message, so the order of calls matters: later merges win. A null
    /// argument changes nothing. Only non-default scalars overwrite, so merging cannot reset a
    /// field back to zero or false.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CrownAdaptationRequest other) {
      if (other == null) {
        return;
      }
      // A submessage that is present is merged into the existing one rather than replacing it. A
      // new empty instance is created first when this side has none, so the result never aliases
      // other's submessage.
      if (other.modelMeshKey_ != null) {
        if (modelMeshKey_ == null) {
          ModelMeshKey = new global::Solveren.Rpc.MeshKey();
        }
        ModelMeshKey.MergeFrom(other.ModelMeshKey);
      }
      if (other.adaptationMeshKey_ != null) {
        if (adaptationMeshKey_ == null) {
          AdaptationMeshKey = new global::Solveren.Rpc.MeshKey();
        }
        AdaptationMeshKey.MergeFrom(other.AdaptationMeshKey);
      }
      if (other.toothInfo_ != null) {
        if (toothInfo_ == null) {
          ToothInfo = new global::Solveren.Rpc.Dentalbase.Crowndesign.V1.ToothInfo();
        }
        ToothInfo.MergeFrom(other.ToothInfo);
      }
      // Example: if this holds 0.5 and other holds 0, the result keeps 0.5. If other holds 0.8,
      // the result becomes 0.8.
      if (other.AnatomicMinThickness != 0F) {
        AnatomicMinThickness = other.AnatomicMinThickness;
      }
      if (other.Flags != 0) {
        Flags = other.Flags;
      }
      if (other.EnforceDrawNowAfterEachChanged != false) {
        EnforceDrawNowAfterEachChanged = other.EnforceDrawNowAfterEachChanged;
      }
      if (other.DoColoring != false) {
        DoColoring = other.DoColoring;
      }
      if (other.minimumThicknessMeshKey_ != null) {
        if (minimumThicknessMeshKey_ == null) {
          MinimumThicknessMeshKey = new global::Solveren.Rpc.MeshKey();
        }
        MinimumThicknessMeshKey.MergeFrom(other.MinimumThicknessMeshKey);
      }
      if (other.DontExpandModelsBeforeAdaptation != false) {
        DontExpandModelsBeforeAdaptation = other.DontExpandModelsBeforeAdaptation;
      }
      if (other.AboveCavityWeight != 0F) {
        AboveCavityWeight = other.AboveCavityWeight;
      }
      if (other.HoldThreshold != 0D) {
        HoldThreshold = other.HoldThreshold;
      }
      if (other.AdvancedSnapToPrepLine != false) {
        AdvancedSnapToPrepLine = other.AdvancedSnapToPrepLine;
      }
      if (other.IsCalculationDataRequested != false) {
        IsCalculationDataRequested = other.IsCalculationDataRequested;
      }
      // Unknown fields from both sides are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// ReadRawMessage sets up a parse context and calls InternalMergeFrom. Fields already set on
    /// this instance are merged with, not cleared.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    /// <summary>
    /// Reads tag after tag until ReadTag returns 0, which marks the end of the input or of the
    /// current length-limited submessage.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // A tag this code does not list, such as a field from a newer schema or a known field
            // number with an unexpected wire type, is stored in _unknownFields, not dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If field 1 occurs more than once, each occurrence merges into the same submessage.
            // The instance is created only on the first occurrence.
            if (modelMeshKey_ == null) {
              ModelMeshKey = new global::Solveren.Rpc.MeshKey();
            }
            input.ReadMessage(ModelMeshKey);
            break;
          }
          case 18: {
            if (adaptationMeshKey_ == null) {
              AdaptationMeshKey = new global::Solveren.Rpc.MeshKey();
            }
            input.ReadMessage(AdaptationMeshKey);
            break;
          }
          case 26: {
            if (toothInfo_ == null) {
              ToothInfo = new global::Solveren.Rpc.Dentalbase.Crowndesign.V1.ToothInfo();
            }
            input.ReadMessage(ToothInfo);
            break;
          }
          case 37: {
            // Later occurrences of a scalar field overwrite earlier ones, so the last value in the
            // stream wins.
            AnatomicMinThickness = input.ReadFloat();
            break;
          }
          case 40: {
            // ReadInt32 reads a varint and keeps its low 32 bits, so the ten-byte form written for
            // a negative value reads back as the same negative number.
            Flags = input.ReadInt32();
            break;
          }
          case 48: {
            EnforceDrawNowAfterEachChanged = input.ReadBool();
            break;
          }
          case 56: {
            DoColoring = input.ReadBool();
            break;
          }
          case 66: {
            if (minimumThicknessMeshKey_ == null) {
              MinimumThicknessMeshKey = new global::Solveren.Rpc.MeshKey();
            }
            input.ReadMessage(MinimumThicknessMeshKey);
            break;
          }
          case 72: {
            DontExpandModelsBeforeAdaptation = input.ReadBool();
            break;
          }
          case 85: {
            AboveCavityWeight = input.ReadFloat();
            break;
          }
          case 89: {
            HoldThreshold = input.ReadDouble();
            break;
          }
          case 96: {
            AdvancedSnapToPrepLine = input.ReadBool();
            break;
          }
          case 104: {
            IsCalculationDataRequested = input.ReadBool();
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
