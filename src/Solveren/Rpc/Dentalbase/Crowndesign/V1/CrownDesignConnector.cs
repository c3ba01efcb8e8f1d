/*
 * Defines two protocol buffer messages whose fields are references to Vec3 values. ToothInfo has
 * six Vec3 fields and one int32, and CrownAdaptationCalculationData has three Vec3 fields. Both
 * classes work the same way: Parser and MergeFrom(CodedInputStream) fill an instance by reading
 * tagged fields until the input ends, and WriteTo and CalculateSize walk the same fields in
 * ascending field-number order. Equals, GetHashCode and Clone cover every field, plus the
 * unrecognized data kept in _unknownFields. A field that is null or zero counts as absent, so it
 * is skipped when writing, sizing, hashing and merging.
 */
using Solveren.Rpc.Dentalbase.Crowndesign.V1;
using Google.Protobuf;
using System;

namespace Solveren.Rpc.Dentalbase.Crowndesign.V1
{
    /// <summary>
    /// Message with optional Vec3 fields numbered 1 to 6 and an int32 field numbered 7. Instances
    /// are mutable, and no member takes a lock, so callers must coordinate any sharing between
    /// threads.
    /// </summary>
    public sealed class ToothInfo : global::Google.Protobuf.IMessage<ToothInfo>, global::System.IEquatable<ToothInfo>, global::Google.Protobuf.IDeepCloneable<ToothInfo>, global::Google.Protobuf.IBufferMessage {
        /// <summary>
        /// Shared parser whose factory builds a fresh ToothInfo for each parse, so every parse
        /// starts from an empty message rather than reusing one.
        /// </summary>
        private static readonly global::Google.Protobuf.MessageParser<ToothInfo> _parser = new global::Google.Protobuf.MessageParser<ToothInfo>(() => new ToothInfo());
        /// <summary>
        /// Holds tags this class does not recognize, collected by the default branch of
        /// InternalMergeFrom. It stays null until such a tag appears. It is written back, cloned,
        /// merged, compared and hashed, so that data survives a read-then-write round trip.
        /// </summary>
        private global::Google.Protobuf.UnknownFieldSet _unknownFields;

        /// <summary>
        /// Field numbers have to agree with the tag constants in InternalWriteTo and
        /// InternalMergeFrom. A tag is (field number &lt;&lt; 3) | wire type, and a nested message
        /// uses wire type 2. So field 1 gives 8 | 2 = 10, field 2 gives 18, and field 6 gives 50.
        /// </summary>
        public const int ModelAxisMFieldNumber = 1;
        private Vec3 modelAxisM_;
        public const int ModelAxisBFieldNumber = 2;
        private Vec3 modelAxisB_;
        public const int ModelAxisOFieldNumber = 3;
        private Vec3 modelAxisO_;
        public const int BottomAxisMFieldNumber = 4;
        private Vec3 bottomAxisM_;
        public const int BottomAxisBFieldNumber = 5;
        private Vec3 bottomAxisB_;
        public const int BottomAxisOFieldNumber = 6;
        private Vec3 bottomAxisO_;
        /// <summary>
        /// Field 7 is a varint (wire type 0), so its tag is 7 &lt;&lt; 3 | 0 = 56.
        /// </summary>
        public const int BottomToothNumberFieldNumber = 7;
        private int bottomToothNumber_;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static global::Google.Protobuf.MessageParser<ToothInfo> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static global::Google.Protobuf.Reflection.MessageDescriptor Descriptor {
            // Index 6 picks this message's descriptor by its position in the file descriptor's
            // message list. It must stay in step with that declaration order, or reflection-based
            // code such as the JsonFormatter used by ToString would describe the wrong type.
            get { return CrowndesignV1Reflection.Descriptor.MessageTypes[6]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        global::Google.Protobuf.Reflection.MessageDescriptor global::Google.Protobuf.IMessage.Descriptor {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ToothInfo() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ToothInfo(ToothInfo other) : this() {
            // Each non-null vector is replaced by the result of its own Clone rather than shared
            // by reference, and a null field stays null. Keeping null as null matters because
            // Equals and InternalWriteTo treat an unset field differently from a newly constructed
            // Vec3.
            modelAxisM_ = other.modelAxisM_ != null ? other.modelAxisM_.Clone() : null;
            modelAxisB_ = other.modelAxisB_ != null ? other.modelAxisB_.Clone() : null;
            modelAxisO_ = other.modelAxisO_ != null ? other.modelAxisO_.Clone() : null;
            bottomAxisM_ = other.bottomAxisM_ != null ? other.bottomAxisM_.Clone() : null;
            bottomAxisB_ = other.bottomAxisB_ != null ? other.bottomAxisB_.Clone() : null;
            bottomAxisO_ = other.bottomAxisO_ != null ? other.bottomAxisO_.Clone() : null;
            bottomToothNumber_ = other.bottomToothNumber_;
            // Unknown data is cloned as well, so the copy serializes the same unrecognized fields
            // as the source.
            _unknownFields = global::Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ToothInfo Clone() {
            // Delegates to the copy constructor, so a new field only has to be added there to be
            // covered by Clone.
            return new ToothInfo(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public Vec3 ModelAxisM {
            get { return modelAxisM_; }
            // Stores the given reference as is, with no copy and no null check. Assigning null
            // makes the field absent, and InternalWriteTo, CalculateSize and GetHashCode then skip
            // it.
            set { modelAxisM_ = value; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public Vec3 ModelAxisB {
            get { return modelAxisB_; }
            set { modelAxisB_ = value; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public Vec3 ModelAxisO {
            get { return modelAxisO_; }
            set { modelAxisO_ = value; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public Vec3 BottomAxisM {
            get { return bottomAxisM_; }
            set { bottomAxisM_ = value; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public Vec3 BottomAxisB {
            get { return bottomAxisB_; }
            set { bottomAxisB_ = value; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public Vec3 BottomAxisO {
            get { return bottomAxisO_; }
            set { bottomAxisO_ = value; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int BottomToothNumber {
            get { return bottomToothNumber_; }
            // Any int is accepted. Zero cannot be told apart from unset, because InternalWriteTo,
            // CalculateSize, GetHashCode and MergeFrom all treat 0 as absent.
            set { bottomToothNumber_ = value; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            // An argument that is not a ToothInfo becomes null through the as cast, and the typed
            // overload then returns false.
            return Equals(other as ToothInfo);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(ToothInfo other) {
            // A null argument is never equal. Checking the same reference next short-circuits the
            // field-by-field comparison.
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // object.Equals returns true when both sides are null and false when only one is;
            // otherwise it defers to Vec3's own Equals. So an unset vector and a newly constructed
            // Vec3 compare unequal.
            if (!object.Equals(ModelAxisM, other.ModelAxisM)) return false;
            if (!object.Equals(ModelAxisB, other.ModelAxisB)) return false;
            if (!object.Equals(ModelAxisO, other.ModelAxisO)) return false;
            if (!object.Equals(BottomAxisM, other.BottomAxisM)) return false;
            if (!object.Equals(BottomAxisB, other.BottomAxisB)) return false;
            if (!object.Equals(BottomAxisO, other.BottomAxisO)) return false;
            if (BottomToothNumber != other.BottomToothNumber) return false;
            // Unknown fields count too: two messages with equal known fields are still unequal if
            // only one carried unrecognized data.
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            // Starts at 1 and XORs in the hash of each present field. The fields skipped here are
            // exactly the null or zero ones, and Equals treats those alike on both sides, so equal
            // messages produce equal hashes.
            int hash = 1;
            if (modelAxisM_ != null) hash ^= ModelAxisM.GetHashCode();
            if (modelAxisB_ != null) hash ^= ModelAxisB.GetHashCode();
            if (modelAxisO_ != null) hash ^= ModelAxisO.GetHashCode();
            if (bottomAxisM_ != null) hash ^= BottomAxisM.GetHashCode();
            if (bottomAxisB_ != null) hash ^= BottomAxisB.GetHashCode();
            if (bottomAxisO_ != null) hash ^= BottomAxisO.GetHashCode();
            if (BottomToothNumber != 0) hash ^= BottomToothNumber.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() {
            // Renders the message as JSON through its descriptor, meant for logging and debugging
            // output.
            return global::Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(global::Google.Protobuf.CodedOutputStream output) {
            // WriteRawMessage routes into InternalWriteTo below, so that method alone defines the
            // byte layout.
            output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void global::Google.Protobuf.IBufferMessage.InternalWriteTo(ref global::Google.Protobuf.WriteContext output) {
            // Fields go out in ascending field number, each as a one-byte tag followed by
            // WriteMessage's length prefix and body. A non-null but empty Vec3 still costs two
            // bytes (tag 10, then length 0), whereas null writes nothing.
            if (modelAxisM_ != null) {
                output.WriteRawTag(10);
                output.WriteMessage(ModelAxisM);
            }
            if (modelAxisB_ != null) {
                output.WriteRawTag(18);
                output.WriteMessage(ModelAxisB);
            }
            if (modelAxisO_ != null) {
                output.WriteRawTag(26);
                output.WriteMessage(ModelAxisO);
            }
            if (bottomAxisM_ != null) {
                output.WriteRawTag(34);
                output.WriteMessage(BottomAxisM);
            }
            if (bottomAxisB_ != null) {
                output.WriteRawTag(42);
                output.WriteMessage(BottomAxisB);
            }
            if (bottomAxisO_ != null) {
                output.WriteRawTag(50);
                output.WriteMessage(BottomAxisO);
            }
            // Zero writes nothing, so a receiver reading the field sees 0 whether it was set to 0
            // or never set.
            if (BottomToothNumber != 0) {
                output.WriteRawTag(56);
                output.WriteInt32(BottomToothNumber);
            }
            // Unrecognized data read earlier is appended after all known fields rather than at its
            // original position in the input.
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize() {
            // Must count exactly the bytes that InternalWriteTo emits, because ComputeMessageSize
            // relies on this method for length prefixes. The leading 1 in each term is the single
            // tag byte that any field number below 16 needs.
            int size = 0;
            if (modelAxisM_ != null) {
                size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeMessageSize(ModelAxisM);
            }
            if (modelAxisB_ != null) {
                size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeMessageSize(ModelAxisB);
            }
            if (modelAxisO_ != null) {
                size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeMessageSize(ModelAxisO);
            }
            if (bottomAxisM_ != null) {
                size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeMessageSize(BottomAxisM);
            }
            if (bottomAxisB_ != null) {
                size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeMessageSize(BottomAxisB);
            }
            if (bottomAxisO_ != null) {
                size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeMessageSize(BottomAxisO);
            }
            if (BottomToothNumber != 0) {
                // ComputeInt32Size returns the varint length. It is 1 byte for 11 and 2 bytes for
                // 200. Any negative value takes 10 bytes because int32 is sign-extended to 64
                // bits. So a tooth number of 200 adds 1 + 2 = 3 bytes.
                size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeInt32Size(BottomToothNumber);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(ToothInfo other) {
            // Merging null is a no-op rather than an error.
            if (other == null) {
                return;
            }
            // A vector present in other is merged into the one here, creating an empty target
            // first if needed, instead of replacing the reference. The Vec3 object this message
            // already holds stays in place, and vectors absent in other leave this side untouched.
            if (other.modelAxisM_ != null) {
                if (modelAxisM_ == null) {
                    ModelAxisM = new Vec3();
                }
                ModelAxisM.MergeFrom(other.ModelAxisM);
            }
            if (other.modelAxisB_ != null) {
                if (modelAxisB_ == null) {
                    ModelAxisB = new Vec3();
                }
                ModelAxisB.MergeFrom(other.ModelAxisB);
            }
            if (other.modelAxisO_ != null) {
                if (modelAxisO_ == null) {
                    ModelAxisO = new Vec3();
                }
                ModelAxisO.MergeFrom(other.ModelAxisO);
            }
            if (other.bottomAxisM_ != null) {
                if (bottomAxisM_ == null) {
                    BottomAxisM = new Vec3();
                }
                BottomAxisM.MergeFrom(other.BottomAxisM);
            }
            if (other.bottomAxisB_ != null) {
                if (bottomAxisB_ == null) {
                    BottomAxisB = new Vec3();
                }
                BottomAxisB.MergeFrom(other.BottomAxisB);
            }
            if (other.bottomAxisO_ != null) {
                if (bottomAxisO_ == null) {
                    BottomAxisO = new Vec3();
                }
                BottomAxisO.MergeFrom(other.BottomAxisO);
            }
            // Only a non-zero value overwrites. If this holds 12, merging an other holding 0 keeps
            // 12, while an other holding 21 replaces it. So MergeFrom can never reset this field
            // to 0.
            if (other.BottomToothNumber != 0) {
                BottomToothNumber = other.BottomToothNumber;
            }
            // Unknown data from other is combined with this message's own, so neither side's
            // unrecognized fields are lost.
            _unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(global::Google.Protobuf.CodedInputStream input) {
            // ReadRawMessage drives InternalMergeFrom. Fields the input does not mention keep
            // their current values, so reading into a used instance merges rather than resets.
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void global::Google.Protobuf.IBufferMessage.InternalMergeFrom(ref global::Google.Protobuf.ParseContext input) {
            uint tag;
            // ReadTag returns 0 at the end of the input or of the current length-limited nested
            // message, which ends the loop. The switch compares full tags, so a known field number
            // arriving with an unexpected wire type falls to default and is kept as unknown data.
            // For example, field 1 sent as a varint arrives as tag 8.
            while ((tag = input.ReadTag()) != 0) {
                switch (tag) {
                    default:
                        // Unrecognized tags are stored rather than dropped, so InternalWriteTo can
                        // write them back out.
                        _unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    // If field 1 appears more than once, later occurrences are read into the same
                    // Vec3 rather than a new one. This follows the protocol buffer rule that
                    // repeated occurrences of a singular message field merge.
                    case 10: {
                        if (modelAxisM_ == null) {
                            ModelAxisM = new Vec3();
                        }
                        input.ReadMessage(ModelAxisM);
                        break;
                    }
                    case 18: {
                        if (modelAxisB_ == null) {
                            ModelAxisB = new Vec3();
                        }
                        input.ReadMessage(ModelAxisB);
                        break;
                    }
                    case 26: {
                        if (modelAxisO_ == null) {
                            ModelAxisO = new Vec3();
                        }
                        input.ReadMessage(ModelAxisO);
                        break;
                    }
                    case 34: {
                        if (bottomAxisM_ == null) {
                            BottomAxisM = new Vec3();
                        }
                        input.ReadMessage(BottomAxisM);
                        break;
                    }
                    case 42: {
                        if (bottomAxisB_ == null) {
                            BottomAxisB = new Vec3();
                        }
                        input.ReadMessage(BottomAxisB);
                        break;
                    }
                    case 50: {
                        if (bottomAxisO_ == null) {
                            BottomAxisO = new Vec3();
                        }
                        input.ReadMessage(BottomAxisO);
                        break;
                    }
                    case 56: {
                        // A later tag 56 overwrites an earlier one, so the last value read wins.
                        // Unlike MergeFrom, an explicit 0 on the wire does overwrite here.
                        BottomToothNumber = input.ReadInt32();
                        break;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Message with three optional Vec3 fields numbered 1 to 3, using tags 10, 18 and 26. It
    /// follows the same read, write, merge and compare rules as ToothInfo. Having no scalar field,
    /// a field's presence here depends only on whether its reference is null.
    /// </summary>
    public sealed class CrownAdaptationCalculationData : global::Google.Protobuf.IMessage<CrownAdaptationCalculationData>, global::System.IEquatable<CrownAdaptationCalculationData>, global::Google.Protobuf.IDeepCloneable<CrownAdaptationCalculationData>, global::Google.Protobuf.IBufferMessage {
        /// <summary>
        /// Shared parser; its factory builds an empty instance for each parse.
        /// </summary>
        private static readonly global::Google.Protobuf.MessageParser<CrownAdaptationCalculationData> _parser = new global::Google.Protobuf.MessageParser<CrownAdaptationCalculationData>(() => new CrownAdaptationCalculationData());
        /// <summary>
        /// Unrecognized data read from input, kept so it can be written back. It stays null until
        /// an unknown tag is read or merged in.
        /// </summary>
        private global::Google.Protobuf.UnknownFieldSet _unknownFields;

        public const int PrepMeshCenterFieldNumber = 1;
        private Vec3 prepMeshCenter_;
        public const int PreMarginCenterFieldNumber = 2;
        private Vec3 preMarginCenter_;
        public const int ZAxisFieldNumber = 3;
        private Vec3 zAxis_;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static global::Google.Protobuf.MessageParser<CrownAdaptationCalculationData> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static global::Google.Protobuf.Reflection.MessageDescriptor Descriptor {
            // Index 7 selects this message by its declaration position in the same file
            // descriptor, so it must track that order just as ToothInfo's index does.
            get { return CrowndesignV1Reflection.Descriptor.MessageTypes[7]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        global::Google.Protobuf.Reflection.MessageDescriptor global::Google.Protobuf.IMessage.Descriptor {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CrownAdaptationCalculationData() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CrownAdaptationCalculationData(CrownAdaptationCalculationData other) : this() {
            // Vectors become their Clone results, nulls stay null, and unknown data is cloned too.
            // The copy therefore compares equal to the source and serializes the same fields.
            prepMeshCenter_ = other.prepMeshCenter_ != null ? other.prepMeshCenter_.Clone() : null;
            preMarginCenter_ = other.preMarginCenter_ != null ? other.preMarginCenter_.Clone() : null;
            zAxis_ = other.zAxis_ != null ? other.zAxis_.Clone() : null;
            _unknownFields = global::Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CrownAdaptationCalculationData Clone() {
            // Delegates to the copy constructor, which is the one place listing the fields to
            // copy.
            return new CrownAdaptationCalculationData(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public Vec3 PrepMeshCenter {
            get { return prepMeshCenter_; }
            // No copy and no null check. Null clears the field, and it is then omitted from
            // output, size and hash.
            set { prepMeshCenter_ = value; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public Vec3 PreMarginCenter {
            get { return preMarginCenter_; }
            set { preMarginCenter_ = value; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public Vec3 ZAxis {
            get { return zAxis_; }
            set { zAxis_ = value; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            // A non-matching type becomes null through the as cast and compares unequal.
            return Equals(other as CrownAdaptationCalculationData);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(CrownAdaptationCalculationData other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // Same null rules as ToothInfo.Equals: both null is equal, one null is not, and
            // otherwise Vec3's Equals decides.
            if (!object.Equals(PrepMeshCenter, other.PrepMeshCenter)) return false;
            if (!object.Equals(PreMarginCenter, other.PreMarginCenter)) return false;
            if (!object.Equals(ZAxis, other.ZAxis)) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            // Starts at 1 and XORs in each present field's hash, skipping nulls in step with
            // Equals, so equal messages hash equal.
            int hash = 1;
            if (prepMeshCenter_ != null) hash ^= PrepMeshCenter.GetHashCode();
            if (preMarginCenter_ != null) hash ^= PreMarginCenter.GetHashCode();
            if (zAxis_ != null) hash ^= ZAxis.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() {
            return global::Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(global::Google.Protobuf.CodedOutputStream output) {
            // Routes through WriteRawMessage into InternalWriteTo, which defines the wire layout.
            output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void global::Google.Protobuf.IBufferMessage.InternalWriteTo(ref global::Google.Protobuf.WriteContext output) {
            // Writes fields 1 to 3 in order, each as a one-byte tag followed by a length-prefixed
            // nested message; any unknown data comes last.
            if (prepMeshCenter_ != null) {
                output.WriteRawTag(10);
                output.WriteMessage(PrepMeshCenter);
            }
            if (preMarginCenter_ != null) {
                output.WriteRawTag(18);
                output.WriteMessage(PreMarginCenter);
            }
            if (zAxis_ != null) {
                output.WriteRawTag(26);
                output.WriteMessage(ZAxis);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize() {
            // Must match InternalWriteTo byte for byte. Example: with only ZAxis set and a 15-byte
            // encoded body, ComputeMessageSize gives 1 length byte + 15 = 16. Adding 1 tag byte
            // makes 17 in total.
            int size = 0;
            if (prepMeshCenter_ != null) {
                size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeMessageSize(PrepMeshCenter);
            }
            if (preMarginCenter_ != null) {
                size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeMessageSize(PreMarginCenter);
            }
            if (zAxis_ != null) {
                size += 1 + global::Google.Protobuf.CodedOutputStream.ComputeMessageSize(ZAxis);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CrownAdaptationCalculationData other) {
            // A null argument leaves this message unchanged.
            if (other == null) {
                return;
            }
            // Each vector present in other merges into the existing one, or into a fresh Vec3 when
            // none is set here. Fields absent in other never clear fields on this side.
            if (other.prepMeshCenter_ != null) {
                if (prepMeshCenter_ == null) {
                    PrepMeshCenter = new Vec3();
                }
                PrepMeshCenter.MergeFrom(other.PrepMeshCenter);
            }
            if (other.preMarginCenter_ != null) {
                if (preMarginCenter_ == null) {
                    PreMarginCenter = new Vec3();
                }
                PreMarginCenter.MergeFrom(other.PreMarginCenter);
            }
            if (other.zAxis_ != null) {
                if (zAxis_ == null) {
                    ZAxis = new Vec3();
                }
                ZAxis.MergeFrom(other.ZAxis);
            }
            // Combines unknown data from both messages so neither side's unrecognized fields are
            // lost.
            _unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(global::Google.Protobuf.CodedInputStream input) {
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void global::Google.Protobuf.IBufferMessage.InternalMergeFrom(ref global::Google.Protobuf.ParseContext input) {
            uint tag;
            // Loops until ReadTag returns 0 at the end of input or of the enclosing nested
            // message. Tags other than 10, 18 and 26, including a known field number sent with an
            // unexpected wire type, go to _unknownFields.
            while ((tag = input.ReadTag()) != 0) {
                switch (tag) {
                    default:
                        _unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    // A repeated occurrence of a field merges into the Vec3 already read instead
                    // of replacing it.
                    case 10: {
                        if (prepMeshCenter_ == null) {
                            PrepMeshCenter = new Vec3();
                        }
                        input.ReadMessage(PrepMeshCenter);
                        break;
                    }
                    case 18: {
                        if (preMarginCenter_ == null) {
                            PreMarginCenter = new Vec3();
                        }
                        input.ReadMessage(PreMarginCenter);
                        break;
                    }
                    case 26: {
                        if (zAxis_ == null) {
                            ZAxis = new Vec3();
                        }
                        input.ReadMessage(ZAxis);
                        break;
                    }
                }
            }
        }
    }
}
