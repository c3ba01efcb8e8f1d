/*
 * Holds the parameters of an assure-minimum-thickness request as a Protocol Buffers message and
 * converts it to and from the protobuf binary wire format. Callers fill its sixteen fields through
 * properties. InternalWriteTo writes each non-default field as a tag plus a value, and
 * CalculateSize must predict that same byte count. InternalMergeFrom reads tags back into the
 * fields and keeps unrecognized ones in _unknownFields, so they survive a round trip. Clone
 * deep-copies nested messages, while Equals and GetHashCode compare field by field, including
 * unknown fields.
 */
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Solveren.Rpc.Dentalbase.Crowndesign.V1;

/// <summary>
/// Sealed message type; implementing IBufferMessage lets the protobuf runtime write and parse it
/// through the span-based WriteContext and ParseContext paths as well as the stream-based ones.
/// </summary>
public sealed class AssureMinimumThicknessRequest : pb::IMessage<AssureMinimumThicknessRequest>
    , pb::IBufferMessage
{
  /// <summary>
  /// Shared parser whose factory creates an empty instance for each parse; the input bytes are
  /// merged into that instance, so any field absent from the input keeps its default value.
  /// </summary>
  private static readonly pb::MessageParser<AssureMinimumThicknessRequest> _parser = new pb::MessageParser<AssureMinimumThicknessRequest>(() => new AssureMinimumThicknessRequest());
  /// <summary>
  /// Holds fields read from input whose tags this type does not recognize; it stays null until the
  /// first such tag arrives, and it is written back out, compared and hashed alongside the known
  /// fields.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  /// <summary>
  /// Exposes the shared parser; each parse builds a fresh instance through the factory, so the
  /// static parser itself carries no per-message state.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<AssureMinimumThicknessRequest> Parser { get { return _parser; } }

  /// <summary>
  /// Finds this message's descriptor at position 0 of the file descriptor's message list, so that
  /// index must match where this message type is declared there.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    get { return global::Solveren.Rpc.Dentalbase.Crowndesign.V1.CrowndesignV1Reflection.Descriptor.MessageTypes[0]; }
  }

  /// <summary>
  /// Explicit interface implementation that forwards to the static Descriptor, so reflection-based
  /// callers holding only an IMessage reach the same descriptor.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public AssureMinimumThicknessRequest() {
  }

  /// <summary>
  /// Copy constructor behind Clone: nested message fields are cloned, so the copy shares no mutable
  /// sub-message with the source; a null sub-message stays null, and scalar fields are copied by
  /// value.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public AssureMinimumThicknessRequest(AssureMinimumThicknessRequest other) : this() {
    meshToDeformKey_ = other.meshToDeformKey_ != null ? other.meshToDeformKey_.Clone() : null;
    axisO_ = other.axisO_ != null ? other.axisO_.Clone() : null;
    allowRetriangulation_ = other.allowRetriangulation_;
    minimumThicknessMarkerMeshKey_ = other.minimumThicknessMarkerMeshKey_ != null ? other.minimumThicknessMarkerMeshKey_.Clone() : null;
    additionalThicknessOfMarkerMesh_ = other.additionalThicknessOfMarkerMesh_;
    areaNearMarkerBorder_ = other.areaNearMarkerBorder_ != null ? other.areaNearMarkerBorder_.Clone() : null;
    ignoreTheseFeatureLabels_ = other.ignoreTheseFeatureLabels_;
    restrictToTheseFeatureLabels_ = other.restrictToTheseFeatureLabels_;
    markMovedVerticesWithThisFeature_ = other.markMovedVerticesWithThisFeature_;
    fastAndLazy_ = other.fastAndLazy_;
    extrudeMarkerDownwards_ = other.extrudeMarkerDownwards_;
    additionalColliderToAvoidIntersectionWithKey_ = other.additionalColliderToAvoidIntersectionWithKey_ != null ? other.additionalColliderToAvoidIntersectionWithKey_.Clone() : null;
    safetyRadiusWhenBelowMargin_ = other.safetyRadiusWhenBelowMargin_;
    assureThicknessFlag_ = other.assureThicknessFlag_;
    minimumThicknessMarkerMeshOfMesialNeighborKey_ = other.minimumThicknessMarkerMeshOfMesialNeighborKey_ != null ? other.minimumThicknessMarkerMeshOfMesialNeighborKey_.Clone() : null;
    minimumThicknessMarkerMeshOfDistalNeighborKey_ = other.minimumThicknessMarkerMeshOfDistalNeighborKey_ != null ? other.minimumThicknessMarkerMeshOfDistalNeighborKey_.Clone() : null;
    // Unknown fields are cloned too, so bytes retained from an earlier parse also appear when the
    // copy is written.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  /// <summary>
  /// Returns a deep copy; changing a nested MeshKey, Vec3 or AreaOfEffect on the copy leaves the
  /// original's nested messages untouched.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public AssureMinimumThicknessRequest Clone() {
    return new AssureMinimumThicknessRequest(this);
  }

  /// <summary>
  /// Field number 1 on the wire; combined with the length-delimited wire type 2 it forms tag 10,
  /// that is (1 &lt;&lt; 3) | 2, the value InternalWriteTo writes and InternalMergeFrom matches.
  /// </summary>
  public const int MeshToDeformKeyFieldNumber = 1;
  private global::Solveren.Rpc.MeshKey meshToDeformKey_;
  /// <summary>
  /// The setter stores the reference as given, without copying; assigning null clears the field, so
  /// it is then skipped when writing, sizing, merging and hashing. The other message-typed
  /// properties behave the same way.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.MeshKey MeshToDeformKey {
    get { return meshToDeformKey_; }
    set {
      meshToDeformKey_ = value;
    }
  }

  /// <summary>
  /// Field 2 is length-delimited, giving tag 18 = (2 &lt;&lt; 3) | 2.
  /// </summary>
  public const int AxisOFieldNumber = 2;
  private global::Solveren.Rpc.Vec3 axisO_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.Vec3 AxisO {
    get { return axisO_; }
    set {
      axisO_ = value;
    }
  }

  /// <summary>
  /// Field 3 uses the varint wire type 0, so its tag is 24 = 3 &lt;&lt; 3, and a true value takes
  /// one byte on the wire.
  /// </summary>
  public const int AllowRetriangulationFieldNumber = 3;
  private bool allowRetriangulation_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool AllowRetriangulation {
    get { return allowRetriangulation_; }
    set {
      allowRetriangulation_ = value;
    }
  }

  /// <summary>
  /// Field 4 is length-delimited, giving tag 34 = (4 &lt;&lt; 3) | 2.
  /// </summary>
  public const int MinimumThicknessMarkerMeshKeyFieldNumber = 4;
  private global::Solveren.Rpc.MeshKey minimumThicknessMarkerMeshKey_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.MeshKey MinimumThicknessMarkerMeshKey {
    get { return minimumThicknessMarkerMeshKey_; }
    set {
      minimumThicknessMarkerMeshKey_ = value;
    }
  }

  /// <summary>
  /// Field 5 is a float sent with the fixed 32-bit wire type 5, so its tag is 45 = (5 &lt;&lt; 3) |
  /// 5 and its value always takes four bytes.
  /// </summary>
  public const int AdditionalThicknessOfMarkerMeshFieldNumber = 5;
  private float additionalThicknessOfMarkerMesh_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float AdditionalThicknessOfMarkerMesh {
    get { return additionalThicknessOfMarkerMesh_; }
    set {
      additionalThicknessOfMarkerMesh_ = value;
    }
  }

  /// <summary>
  /// Field 6 holds a nested AreaOfEffect message, with tag 50 = (6 &lt;&lt; 3) | 2.
  /// </summary>
  public const int AreaNearMarkerBorderFieldNumber = 6;
  private global::Solveren.Rpc.Dentalbase.Crowndesign.V1.AreaOfEffect areaNearMarkerBorder_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.Dentalbase.Crowndesign.V1.AreaOfEffect AreaNearMarkerBorder {
    get { return areaNearMarkerBorder_; }
    set {
      areaNearMarkerBorder_ = value;
    }
  }

  /// <summary>
  /// Fields 7, 8 and 9 are int32 varints with tags 56, 64 and 72; a value of 0 counts as unset and
  /// is not written.
  /// </summary>
  public const int IgnoreTheseFeatureLabelsFieldNumber = 7;
  private int ignoreTheseFeatureLabels_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int IgnoreTheseFeatureLabels {
    get { return ignoreTheseFeatureLabels_; }
    set {
      ignoreTheseFeatureLabels_ = value;
    }
  }

  public const int RestrictToTheseFeatureLabelsFieldNumber = 8;
  private int restrictToTheseFeatureLabels_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int RestrictToTheseFeatureLabels {
    get { return restrictToTheseFeatureLabels_; }
    set {
      restrictToTheseFeatureLabels_ = value;
    }
  }

  public const int MarkMovedVerticesWithThisFeatureFieldNumber = 9;
  private int markMovedVerticesWithThisFeature_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int MarkMovedVerticesWithThisFeature {
    get { return markMovedVerticesWithThisFeature_; }
    set {
      markMovedVerticesWithThisFeature_ = value;
    }
  }

  /// <summary>
  /// Fields 10 and 11 are bools with tags 80 and 88; false counts as unset and is not written.
  /// </summary>
  public const int FastAndLazyFieldNumber = 10;
  private bool fastAndLazy_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool FastAndLazy {
    get { return fastAndLazy_; }
    set {
      fastAndLazy_ = value;
    }
  }

  public const int ExtrudeMarkerDownwardsFieldNumber = 11;
  private bool extrudeMarkerDownwards_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool ExtrudeMarkerDownwards {
    get { return extrudeMarkerDownwards_; }
    set {
      extrudeMarkerDownwards_ = value;
    }
  }

  /// <summary>
  /// Field 12 is length-delimited, giving tag 98 = (12 &lt;&lt; 3) | 2.
  /// </summary>
  public const int AdditionalColliderToAvoidIntersectionWithKeyFieldNumber = 12;
  private global::Solveren.Rpc.MeshKey additionalColliderToAvoidIntersectionWithKey_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.MeshKey AdditionalColliderToAvoidIntersectionWithKey {
    get { return additionalColliderToAvoidIntersectionWithKey_; }
    set {
      additionalColliderToAvoidIntersectionWithKey_ = value;
    }
  }

  /// <summary>
  /// Field 13 is a fixed 32-bit float with tag 109 = (13 &lt;&lt; 3) | 5, so its value takes four
  /// bytes whenever it is written.
  /// </summary>
  public const int SafetyRadiusWhenBelowMarginFieldNumber = 13;
  private float safetyRadiusWhenBelowMargin_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float SafetyRadiusWhenBelowMargin {
    get { return safetyRadiusWhenBelowMargin_; }
    set {
      safetyRadiusWhenBelowMargin_ = value;
    }
  }

  /// <summary>
  /// Field 14 is an int32 varint with tag 112 = 14 &lt;&lt; 3.
  /// </summary>
  public const int AssureThicknessFlagFieldNumber = 14;
  private int assureThicknessFlag_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int AssureThicknessFlag {
    get { return assureThicknessFlag_; }
    set {
      assureThicknessFlag_ = value;
    }
  }

  /// <summary>
  /// Field 15 is the highest field number whose tag still fits in one byte: 122 = (15 &lt;&lt; 3) |
  /// 2.
  /// </summary>
  public const int MinimumThicknessMarkerMeshOfMesialNeighborKeyFieldNumber = 15;
  private global::Solveren.Rpc.MeshKey minimumThicknessMarkerMeshOfMesialNeighborKey_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.MeshKey MinimumThicknessMarkerMeshOfMesialNeighborKey {
    get { return minimumThicknessMarkerMeshOfMesialNeighborKey_; }
    set {
      minimumThicknessMarkerMeshOfMesialNeighborKey_ = value;
    }
  }

  /// <summary>
  /// Field 16 gives tag 130 = (16 &lt;&lt; 3) | 2, which exceeds 127 and so takes two varint bytes,
  /// 130 and 1. That is why InternalWriteTo writes two raw bytes and CalculateSize adds 2 for this
  /// field.
  /// </summary>
  public const int MinimumThicknessMarkerMeshOfDistalNeighborKeyFieldNumber = 16;
  private global::Solveren.Rpc.MeshKey minimumThicknessMarkerMeshOfDistalNeighborKey_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Solveren.Rpc.MeshKey MinimumThicknessMarkerMeshOfDistalNeighborKey {
    get { return minimumThicknessMarkerMeshOfDistalNeighborKey_; }
    set {
      minimumThicknessMarkerMeshOfDistalNeighborKey_ = value;
    }
  }

  /// <summary>
  /// The as cast turns null, or an object of any other type, into null, and the typed overload then
  /// returns false.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as AssureMinimumThicknessRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(AssureMinimumThicknessRequest other) {
    // The null check comes first so the field comparisons below never dereference a null other.
    if (ReferenceEquals(other, null)) {
      return false;
    }
    // The same instance short-circuits to true without walking the fields.
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // object.Equals treats two null sub-messages as equal, and otherwise calls the nested
    // message's Equals, so the comparison is by content rather than by reference.
    if (!object.Equals(MeshToDeformKey, other.MeshToDeformKey)) return false;
    if (!object.Equals(AxisO, other.AxisO)) return false;
    if (AllowRetriangulation != other.AllowRetriangulation) return false;
    if (!object.Equals(MinimumThicknessMarkerMeshKey, other.MinimumThicknessMarkerMeshKey)) return false;
    // Floats are compared bit by bit rather than with ==, so two NaN values with identical bits
    // count as equal, and the result agrees with the bitwise hash used in GetHashCode.
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(AdditionalThicknessOfMarkerMesh, other.AdditionalThicknessOfMarkerMesh)) return false;
    if (!object.Equals(AreaNearMarkerBorder, other.AreaNearMarkerBorder)) return false;
    if (IgnoreTheseFeatureLabels != other.IgnoreTheseFeatureLabels) return false;
    if (RestrictToTheseFeatureLabels != other.RestrictToTheseFeatureLabels) return false;
    if (MarkMovedVerticesWithThisFeature != other.MarkMovedVerticesWithThisFeature) return false;
    if (FastAndLazy != other.FastAndLazy) return false;
    if (ExtrudeMarkerDownwards != other.ExtrudeMarkerDownwards) return false;
    if (!object.Equals(AdditionalColliderToAvoidIntersectionWithKey, other.AdditionalColliderToAvoidIntersectionWithKey)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(SafetyRadiusWhenBelowMargin, other.SafetyRadiusWhenBelowMargin)) return false;
    if (AssureThicknessFlag != other.AssureThicknessFlag) return false;
    if (!object.Equals(MinimumThicknessMarkerMeshOfMesialNeighborKey, other.MinimumThicknessMarkerMeshOfMesialNeighborKey)) return false;
    if (!object.Equals(MinimumThicknessMarkerMeshOfDistalNeighborKey, other.MinimumThicknessMarkerMeshOfDistalNeighborKey)) return false;
    // Unknown fields take part in equality: two messages with the same known fields but different
    // retained unknown bytes are not equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Starts at 1 and XORs in the hash of each field that holds a non-default value, so the result
  /// does not depend on field order. Each field is hashed the same way Equals compares it, so equal
  /// messages give equal hashes.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    if (meshToDeformKey_ != null) hash ^= MeshToDeformKey.GetHashCode();
    if (axisO_ != null) hash ^= AxisO.GetHashCode();
    if (AllowRetriangulation != false) hash ^= AllowRetriangulation.GetHashCode();
    if (minimumThicknessMarkerMeshKey_ != null) hash ^= MinimumThicknessMarkerMeshKey.GetHashCode();
    // Floats use the bitwise comparer's hash so that the hash stays consistent with the bitwise
    // comparison in Equals.
    if (AdditionalThicknessOfMarkerMesh != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(AdditionalThicknessOfMarkerMesh);
    if (areaNearMarkerBorder_ != null) hash ^= AreaNearMarkerBorder.GetHashCode();
    if (IgnoreTheseFeatureLabels != 0) hash ^= IgnoreTheseFeatureLabels.GetHashCode();
    if (RestrictToTheseFeatureLabels != 0) hash ^= RestrictToTheseFeatureLabels.GetHashCode();
    if (MarkMovedVerticesWithThisFeature != 0) hash ^= MarkMovedVerticesWithThisFeature.GetHashCode();
    if (FastAndLazy != false) hash ^= FastAndLazy.GetHashCode();
    if (ExtrudeMarkerDownwards != false) hash ^= ExtrudeMarkerDownwards.GetHashCode();
    if (additionalColliderToAvoidIntersectionWithKey_ != null) hash ^= AdditionalColliderToAvoidIntersectionWithKey.GetHashCode();
    if (SafetyRadiusWhenBelowMargin != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(SafetyRadiusWhenBelowMargin);
    if (AssureThicknessFlag != 0) hash ^= AssureThicknessFlag.GetHashCode();
    if (minimumThicknessMarkerMeshOfMesialNeighborKey_ != null) hash ^= MinimumThicknessMarkerMeshOfMesialNeighborKey.GetHashCode();
    if (minimumThicknessMarkerMeshOfDistalNeighborKey_ != null) hash ^= MinimumThicknessMarkerMeshOfDistalNeighborKey.GetHashCode();
    // _unknownFields stays null until an unknown tag is parsed, so it adds to the hash only after
    // that.
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  /// <summary>
  /// Produces the JSON form of the message, intended for logging and debugging output.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  /// <summary>
  /// Public entry point for writing; WriteRawMessage reaches InternalWriteTo below through the
  /// IBufferMessage interface.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }

  /// <summary>
  /// Writes each field that differs from its default as its tag followed by its value, in
  /// field-number order. Default scalars, null sub-messages and a null unknown-field set emit
  /// nothing, so a freshly constructed instance serializes to zero bytes.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (meshToDeformKey_ != null) {
      // Writes tag 10, then WriteMessage, which puts the sub-message's length before its bytes so
      // a reader knows where it ends.
      output.WriteRawTag(10);
      output.WriteMessage(MeshToDeformKey);
    }
    if (axisO_ != null) {
      output.WriteRawTag(18);
      output.WriteMessage(AxisO);
    }
    if (AllowRetriangulation != false) {
      // A bool is written as a single varint byte; only true reaches this point, because false is
      // skipped.
      output.WriteRawTag(24);
      output.WriteBool(AllowRetriangulation);
    }
    if (minimumThicknessMarkerMeshKey_ != null) {
      output.WriteRawTag(34);
      output.WriteMessage(MinimumThicknessMarkerMeshKey);
    }
    if (AdditionalThicknessOfMarkerMesh != 0F) {
      // Tag 45 is followed by the float's four bytes in little-endian order.
      output.WriteRawTag(45);
      output.WriteFloat(AdditionalThicknessOfMarkerMesh);
    }
    if (areaNearMarkerBorder_ != null) {
      output.WriteRawTag(50);
      output.WriteMessage(AreaNearMarkerBorder);
    }
    if (IgnoreTheseFeatureLabels != 0) {
      output.WriteRawTag(56);
      output.WriteInt32(IgnoreTheseFeatureLabels);
    }
    if (RestrictToTheseFeatureLabels != 0) {
      output.WriteRawTag(64);
      output.WriteInt32(RestrictToTheseFeatureLabels);
    }
    if (MarkMovedVerticesWithThisFeature != 0) {
      output.WriteRawTag(72);
      output.WriteInt32(MarkMovedVerticesWithThisFeature);
    }
    if (FastAndLazy != false) {
      output.WriteRawTag(80);
      output.WriteBool(FastAndLazy);
    }
    if (ExtrudeMarkerDownwards != false) {
      output.WriteRawTag(88);
      output.WriteBool(ExtrudeMarkerDownwards);
    }
    if (additionalColliderToAvoidIntersectionWithKey_ != null) {
      output.WriteRawTag(98);
      output.WriteMessage(AdditionalColliderToAvoidIntersectionWithKey);
    }
    if (SafetyRadiusWhenBelowMargin != 0F) {
      output.WriteRawTag(109);
      output.WriteFloat(SafetyRadiusWhenBelowMargin);
    }
    if (AssureThicknessFlag != 0) {
      output.WriteRawTag(112);
      output.WriteInt32(AssureThicknessFlag);
    }
    if (minimumThicknessMarkerMeshOfMesialNeighborKey_ != null) {
      output.WriteRawTag(122);
      output.WriteMessage(MinimumThicknessMarkerMeshOfMesialNeighborKey);
    }
    if (minimumThicknessMarkerMeshOfDistalNeighborKey_ != null) {
      // The two bytes 130 and 1 are the varint encoding of tag 130 for field 16.
      output.WriteRawTag(130, 1);
      output.WriteMessage(MinimumThicknessMarkerMeshOfDistalNeighborKey);
    }
    // Retained unknown fields are written last, after all known fields.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  /// <summary>
  /// Returns the exact byte count InternalWriteTo will produce, so it must stay in step with it
  /// field for field. Each present field costs its tag bytes plus its payload. For example,
  /// AllowRetriangulation = true and AdditionalThicknessOfMarkerMesh = 0.5 with nothing else set
  /// gives (1 + 1) + (1 + 4) = 7 bytes.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    // Starting from zero means an all-default message sizes to 0, matching its empty output.
    int size = 0;
    if (meshToDeformKey_ != null) {
      // ComputeMessageSize counts the sub-message's length prefix as well as its body; the leading
      // 1 is the one-byte tag.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(MeshToDeformKey);
    }
    if (axisO_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(AxisO);
    }
    if (AllowRetriangulation != false) {
      // One tag byte plus one byte for the bool value.
      size += 1 + 1;
    }
    if (minimumThicknessMarkerMeshKey_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(MinimumThicknessMarkerMeshKey);
    }
    if (AdditionalThicknessOfMarkerMesh != 0F) {
      // One tag byte plus the fixed four bytes of a float, whatever its value.
      size += 1 + 4;
    }
    if (areaNearMarkerBorder_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(AreaNearMarkerBorder);
    }
    if (IgnoreTheseFeatureLabels != 0) {
      // ComputeInt32Size depends on the value: small non-negative numbers take one byte, while
      // negative values are sign-extended and take ten bytes.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(IgnoreTheseFeatureLabels);
    }
    if (RestrictToTheseFeatureLabels != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(RestrictToTheseFeatureLabels);
    }
    if (MarkMovedVerticesWithThisFeature != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(MarkMovedVerticesWithThisFeature);
    }
    if (FastAndLazy != false) {
      size += 1 + 1;
    }
    if (ExtrudeMarkerDownwards != false) {
      size += 1 + 1;
    }
    if (additionalColliderToAvoidIntersectionWithKey_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(AdditionalColliderToAvoidIntersectionWithKey);
    }
    if (SafetyRadiusWhenBelowMargin != 0F) {
      size += 1 + 4;
    }
    if (AssureThicknessFlag != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(AssureThicknessFlag);
    }
    if (minimumThicknessMarkerMeshOfMesialNeighborKey_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(MinimumThicknessMarkerMeshOfMesialNeighborKey);
    }
    if (minimumThicknessMarkerMeshOfDistalNeighborKey_ != null) {
      // Field 16's tag needs two bytes, hence 2 instead of 1.
      size += 2 + pb::CodedOutputStream.ComputeMessageSize(MinimumThicknessMarkerMeshOfDistalNeighborKey);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Overlays other onto this message. Nested messages are merged recursively into this message's
  /// own instances, and scalars are copied only when other's value is non-default. Because of that
  /// rule, a merge cannot reset a field: if this has FastAndLazy = true and other has false, the
  /// result stays true.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(AssureMinimumThicknessRequest other) {
    // A null source leaves this message unchanged.
    if (other == null) {
      return;
    }
    if (other.meshToDeformKey_ != null) {
      // An empty sub-message is created first, so the nested MergeFrom has a target of its own
      // instead of this field taking other's instance.
      if (meshToDeformKey_ == null) {
        MeshToDeformKey = new global::Solveren.Rpc.MeshKey();
      }
      MeshToDeformKey.MergeFrom(other.MeshToDeformKey);
    }
    if (other.axisO_ != null) {
      if (axisO_ == null) {
        AxisO = new global::Solveren.Rpc.Vec3();
      }
      AxisO.MergeFrom(other.AxisO);
    }
    if (other.AllowRetriangulation != false) {
      AllowRetriangulation = other.AllowRetriangulation;
    }
    if (other.minimumThicknessMarkerMeshKey_ != null) {
      if (minimumThicknessMarkerMeshKey_ == null) {
        MinimumThicknessMarkerMeshKey = new global::Solveren.Rpc.MeshKey();
      }
      MinimumThicknessMarkerMeshKey.MergeFrom(other.MinimumThicknessMarkerMeshKey);
    }
    if (other.AdditionalThicknessOfMarkerMesh != 0F) {
      AdditionalThicknessOfMarkerMesh = other.AdditionalThicknessOfMarkerMesh;
    }
    if (other.areaNearMarkerBorder_ != null) {
      if (areaNearMarkerBorder_ == null) {
        AreaNearMarkerBorder = new global::Solveren.Rpc.Dentalbase.Crowndesign.V1.AreaOfEffect();
      }
      AreaNearMarkerBorder.MergeFrom(other.AreaNearMarkerBorder);
    }
    if (other.IgnoreTheseFeatureLabels != 0) {
      IgnoreTheseFeatureLabels = other.IgnoreTheseFeatureLabels;
    }
    if (other.RestrictToTheseFeatureLabels != 0) {
      RestrictToTheseFeatureLabels = other.RestrictToTheseFeatureLabels;
    }
    if (other.MarkMovedVerticesWithThisFeature != 0) {
      MarkMovedVerticesWithThisFeature = other.MarkMovedVerticesWithThisFeature;
    }
    if (other.FastAndLazy != false) {
      FastAndLazy = other.FastAndLazy;
    }
    if (other.ExtrudeMarkerDownwards != false) {
      ExtrudeMarkerDownwards = other.ExtrudeMarkerDownwards;
    }
    if (other.additionalColliderToAvoidIntersectionWithKey_ != null) {
      if (additionalColliderToAvoidIntersectionWithKey_ == null) {
        AdditionalColliderToAvoidIntersectionWithKey = new global::Solveren.Rpc.MeshKey();
      }
      AdditionalColliderToAvoidIntersectionWithKey.MergeFrom(other.AdditionalColliderToAvoidIntersectionWithKey);
    }
    if (other.SafetyRadiusWhenBelowMargin != 0F) {
      SafetyRadiusWhenBelowMargin = other.SafetyRadiusWhenBelowMargin;
    }
    if (other.AssureThicknessFlag != 0) {
      AssureThicknessFlag = other.AssureThicknessFlag;
    }
    if (other.minimumThicknessMarkerMeshOfMesialNeighborKey_ != null) {
      if (minimumThicknessMarkerMeshOfMesialNeighborKey_ == null) {
        MinimumThicknessMarkerMeshOfMesialNeighborKey = new global::Solveren.Rpc.MeshKey();
      }
      MinimumThicknessMarkerMeshOfMesialNeighborKey.MergeFrom(other.MinimumThicknessMarkerMeshOfMesialNeighborKey);
    }
    if (other.minimumThicknessMarkerMeshOfDistalNeighborKey_ != null) {
      if (minimumThicknessMarkerMeshOfDistalNeighborKey_ == null) {
        MinimumThicknessMarkerMeshOfDistalNeighborKey = new global::Solveren.Rpc.MeshKey();
      }
      MinimumThicknessMarkerMeshOfDistalNeighborKey.MergeFrom(other.MinimumThicknessMarkerMeshOfDistalNeighborKey);
    }
    // Unknown fields from other are combined with the ones this message already holds.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Parses from a stream by handing off to ReadRawMessage, which drives InternalMergeFrom below;
  /// existing field values are merged into rather than cleared first.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }

  /// <summary>
  /// Reads tag after tag until ReadTag returns 0 at the end of the input. It dispatches on the full
  /// tag value, so both the field number and the wire type must match. A known field number
  /// arriving with another wire type falls to the default branch and is kept as unknown.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Unrecognized tags are stored in _unknownFields rather than dropped, so writing this
          // message back out preserves them.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        // If field 1 appears more than once, later occurrences merge into the same MeshKey instead
        // of replacing it; the scalar cases below instead let the last value win.
        case 10: {
          if (meshToDeformKey_ == null) {
            MeshToDeformKey = new global::Solveren.Rpc.MeshKey();
          }
          input.ReadMessage(MeshToDeformKey);
          break;
        }
        case 18: {
          if (axisO_ == null) {
            AxisO = new global::Solveren.Rpc.Vec3();
          }
          input.ReadMessage(AxisO);
          break;
        }
        case 24: {
          AllowRetriangulation = input.ReadBool();
          break;
        }
        case 34: {
          if (minimumThicknessMarkerMeshKey_ == null) {
            MinimumThicknessMarkerMeshKey = new global::Solveren.Rpc.MeshKey();
          }
          input.ReadMessage(MinimumThicknessMarkerMeshKey);
          break;
        }
        // Tag 45 reads four bytes as a float for field 5.
        case 45: {
          AdditionalThicknessOfMarkerMesh = input.ReadFloat();
          break;
        }
        case 50: {
          if (areaNearMarkerBorder_ == null) {
            AreaNearMarkerBorder = new global::Solveren.Rpc.Dentalbase.Crowndesign.V1.AreaOfEffect();
          }
          input.ReadMessage(AreaNearMarkerBorder);
          break;
        }
        case 56: {
          IgnoreTheseFeatureLabels = input.ReadInt32();
          break;
        }
        case 64: {
          RestrictToTheseFeatureLabels = input.ReadInt32();
          break;
        }
        case 72: {
          MarkMovedVerticesWithThisFeature = input.ReadInt32();
          break;
        }
        case 80: {
          FastAndLazy = input.ReadBool();
          break;
        }
        case 88: {
          ExtrudeMarkerDownwards = input.ReadBool();
          break;
        }
        case 98: {
          if (additionalColliderToAvoidIntersectionWithKey_ == null) {
            AdditionalColliderToAvoidIntersectionWithKey = new global::Solveren.Rpc.MeshKey();
          }
          input.ReadMessage(AdditionalColliderToAvoidIntersectionWithKey);
          break;
        }
        case 109: {
          SafetyRadiusWhenBelowMargin = input.ReadFloat();
          break;
        }
        case 112: {
          AssureThicknessFlag = input.ReadInt32();
          break;
        }
        case 122: {
          if (minimumThicknessMarkerMeshOfMesialNeighborKey_ == null) {
            MinimumThicknessMarkerMeshOfMesialNeighborKey = new global::Solveren.Rpc.MeshKey();
          }
          input.ReadMessage(MinimumThicknessMarkerMeshOfMesialNeighborKey);
          break;
        }
        // ReadTag returns the decoded varint, so the two wire bytes 130 and 1 arrive here as the
        // single value 130.
        case 130: {
          if (minimumThicknessMarkerMeshOfDistalNeighborKey_ == null) {
            MinimumThicknessMarkerMeshOfDistalNeighborKey = new global::Solveren.Rpc.MeshKey();
          }
          input.ReadMessage(MinimumThicknessMarkerMeshOfDistalNeighborKey);
          break;
        }
      }
    }
  }
}

#endregion
