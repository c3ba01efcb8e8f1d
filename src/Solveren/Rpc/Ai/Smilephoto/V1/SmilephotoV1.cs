using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Solveren.Rpc.Ai.Smilephoto.V1
{
    public sealed class CreateSmileLinesResponse : IMessage<CreateSmileLinesResponse>, IMessage, System.IEquatable<CreateSmileLinesResponse>, IDeepCloneable<CreateSmileLinesResponse>, IBufferMessage
    {
        private static readonly MessageParser<CreateSmileLinesResponse> _parser = new MessageParser<CreateSmileLinesResponse>(() => new CreateSmileLinesResponse());

        private UnknownFieldSet _unknownFields;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<CreateSmileLinesResponse> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => SmilephotoV1Reflection.Descriptor.MessageTypes[16];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public CreateSmileLinesResponse()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public CreateSmileLinesResponse(CreateSmileLinesResponse other) : this()
        {
            eyes_ = other.eyes_.Clone();
            midlineRotation_ = other.midlineRotation_;
            interCanineWidth_ = other.interCanineWidth_;
            lateralCentralRatio_ = other.lateralCentralRatio_;
            canineLateralRatio_ = other.canineLateralRatio_;
            widthHeightCentralRatio_ = other.widthHeightCentralRatio_;
            widgetCenter_ = other.widgetCenter_ != null ? other.widgetCenter_.Clone() : null;
            widgetShift_ = other.widgetShift_;
            controls_ = other.controls_ != null ? other.controls_.Clone() : null;
            smileCurveHeight_ = other.smileCurveHeight_.Clone();
            gingivaCurveHeight_ = other.gingivaCurveHeight_.Clone();
            supportLine_ = other.supportLine_ != null ? other.supportLine_.Clone() : null;
            faceRectangle_ = other.faceRectangle_ != null ? other.faceRectangle_.Clone() : null;
            version_ = other.version_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public CreateSmileLinesResponse Clone()
        {
            return new CreateSmileLinesResponse(this);
        }

        public const int EyesFieldNumber = 1;
        private static readonly FieldCodec<Vec2> _repeated_eyes_codec = FieldCodec.ForMessage(10u, Vec2.Parser);
        private readonly RepeatedField<Vec2> eyes_ = new RepeatedField<Vec2>();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<Vec2> Eyes => eyes_;

        public const int MidlineRotationFieldNumber = 2;
        private float midlineRotation_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public float MidlineRotation
        {
            get => midlineRotation_;
            set => midlineRotation_ = value;
        }

        public const int InterCanineWidthFieldNumber = 3;
        private float interCanineWidth_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public float InterCanineWidth
        {
            get => interCanineWidth_;
            set => interCanineWidth_ = value;
        }

        public const int LateralCentralRatioFieldNumber = 4;
        private float lateralCentralRatio_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public float LateralCentralRatio
        {
            get => lateralCentralRatio_;
            set => lateralCentralRatio_ = value;
        }

        public const int CanineLateralRatioFieldNumber = 5;
        private float canineLateralRatio_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public float CanineLateralRatio
        {
            get => canineLateralRatio_;
            set => canineLateralRatio_ = value;
        }

        public const int WidthHeightCentralRatioFieldNumber = 6;
        private float widthHeightCentralRatio_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public float WidthHeightCentralRatio
        {
            get => widthHeightCentralRatio_;
            set => widthHeightCentralRatio_ = value;
        }

        public const int WidgetCenterFieldNumber = 9;
        private Vec2 widgetCenter_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Vec2 WidgetCenter
        {
            get => widgetCenter_;
            set => widgetCenter_ = value;
        }

        public const int WidgetShiftFieldNumber = 10;
        private float widgetShift_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public float WidgetShift
        {
            get => widgetShift_;
            set => widgetShift_ = value;
        }

        public const int ControlsFieldNumber = 11;
        private Controls controls_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Controls Controls
        {
            get => controls_;
            set => controls_ = value;
        }

        public const int SmileCurveHeightFieldNumber = 12;
        private static readonly FieldCodec<float> _repeated_smileCurveHeight_codec = FieldCodec.ForFloat(98u);
        private readonly RepeatedField<float> smileCurveHeight_ = new RepeatedField<float>();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<float> SmileCurveHeight => smileCurveHeight_;

        public const int GingivaCurveHeightFieldNumber = 13;
        private static readonly FieldCodec<float> _repeated_gingivaCurveHeight_codec = FieldCodec.ForFloat(106u);
        private readonly RepeatedField<float> gingivaCurveHeight_ = new RepeatedField<float>();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<float> GingivaCurveHeight => gingivaCurveHeight_;

        public const int SupportLineFieldNumber = 14;
        private SupportLine supportLine_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SupportLine SupportLine
        {
            get => supportLine_;
            set => supportLine_ = value;
        }

        public const int FaceRectangleFieldNumber = 15;
        private Rectangle faceRectangle_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Rectangle FaceRectangle
        {
            get => faceRectangle_;
            set => faceRectangle_ = value;
        }

        public const int VersionFieldNumber = 16;
        private string version_ = "";

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Version
        {
            get => version_;
            set => version_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as CreateSmileLinesResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(CreateSmileLinesResponse other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (!eyes_.Equals(other.eyes_)) return false;
            if (!ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(MidlineRotation, other.MidlineRotation)) return false;
            if (!ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(InterCanineWidth, other.InterCanineWidth)) return false;
            if (!ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(LateralCentralRatio, other.LateralCentralRatio)) return false;
            if (!ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(CanineLateralRatio, other.CanineLateralRatio)) return false;
            if (!ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(WidthHeightCentralRatio, other.WidthHeightCentralRatio)) return false;
            if (!object.Equals(WidgetCenter, other.WidgetCenter)) return false;
            if (!ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(WidgetShift, other.WidgetShift)) return false;
            if (!object.Equals(Controls, other.Controls)) return false;
            if (!smileCurveHeight_.Equals(other.smileCurveHeight_)) return false;
            if (!gingivaCurveHeight_.Equals(other.gingivaCurveHeight_)) return false;
            if (!object.Equals(SupportLine, other.SupportLine)) return false;
            if (!object.Equals(FaceRectangle, other.FaceRectangle)) return false;
            if (Version != other.Version) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= eyes_.GetHashCode();
            if (MidlineRotation != 0F) hash ^= ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(MidlineRotation);
            if (InterCanineWidth != 0F) hash ^= ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(InterCanineWidth);
            if (LateralCentralRatio != 0F) hash ^= ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(LateralCentralRatio);
            if (CanineLateralRatio != 0F) hash ^= ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(CanineLateralRatio);
            if (WidthHeightCentralRatio != 0F) hash ^= ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(WidthHeightCentralRatio);
            if (widgetCenter_ != null) hash ^= WidgetCenter.GetHashCode();
            if (WidgetShift != 0F) hash ^= ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(WidgetShift);
            if (controls_ != null) hash ^= Controls.GetHashCode();
            hash ^= smileCurveHeight_.GetHashCode();
            hash ^= gingivaCurveHeight_.GetHashCode();
            if (supportLine_ != null) hash ^= SupportLine.GetHashCode();
            if (faceRectangle_ != null) hash ^= FaceRectangle.GetHashCode();
            if (Version.Length != 0) hash ^= Version.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            eyes_.WriteTo(ref output, _repeated_eyes_codec);
            if (MidlineRotation != 0F)
            {
                output.WriteRawTag(21);
                output.WriteFloat(MidlineRotation);
            }
            if (InterCanineWidth != 0F)
            {
                output.WriteRawTag(29);
                output.WriteFloat(InterCanineWidth);
            }
            if (LateralCentralRatio != 0F)
            {
                output.WriteRawTag(37);
                output.WriteFloat(LateralCentralRatio);
            }
            if (CanineLateralRatio != 0F)
            {
                output.WriteRawTag(45);
                output.WriteFloat(CanineLateralRatio);
            }
            if (WidthHeightCentralRatio != 0F)
            {
                output.WriteRawTag(53);
                output.WriteFloat(WidthHeightCentralRatio);
            }
            if (widgetCenter_ != null)
            {
                output.WriteRawTag(74);
                output.WriteMessage(WidgetCenter);
            }
            if (WidgetShift != 0F)
            {
                output.WriteRawTag(85);
                output.WriteFloat(WidgetShift);
            }
            if (controls_ != null)
            {
                output.WriteRawTag(90);
                output.WriteMessage(Controls);
            }
            smileCurveHeight_.WriteTo(ref output, _repeated_smileCurveHeight_codec);
            gingivaCurveHeight_.WriteTo(ref output, _repeated_gingivaCurveHeight_codec);
            if (supportLine_ != null)
            {
                output.WriteRawTag(114);
                output.WriteMessage(SupportLine);
            }
            if (faceRectangle_ != null)
            {
                output.WriteRawTag(122);
                output.WriteMessage(FaceRectangle);
            }
            if (Version.Length != 0)
            {
                output.WriteRawTag(130, 1);
                output.WriteString(Version);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            size += eyes_.CalculateSize(_repeated_eyes_codec);
            if (MidlineRotation != 0F) size += 1 + 4;
            if (InterCanineWidth != 0F) size += 1 + 4;
            if (LateralCentralRatio != 0F) size += 1 + 4;
            if (CanineLateralRatio != 0F) size += 1 + 4;
            if (WidthHeightCentralRatio != 0F) size += 1 + 4;
            if (widgetCenter_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(WidgetCenter);
            if (WidgetShift != 0F) size += 1 + 4;
            if (controls_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(Controls);
            size += smileCurveHeight_.CalculateSize(_repeated_smileCurveHeight_codec);
            size += gingivaCurveHeight_.CalculateSize(_repeated_gingivaCurveHeight_codec);
            if (supportLine_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(SupportLine);
            if (faceRectangle_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(FaceRectangle);
            if (Version.Length != 0) size += 2 + CodedOutputStream.ComputeStringSize(Version);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CreateSmileLinesResponse other)
        {
            if (other == null) return;
            eyes_.Add(other.eyes_);
            if (other.MidlineRotation != 0F) MidlineRotation = other.MidlineRotation;
            if (other.InterCanineWidth != 0F) InterCanineWidth = other.InterCanineWidth;
            if (other.LateralCentralRatio != 0F) LateralCentralRatio = other.LateralCentralRatio;
            if (other.CanineLateralRatio != 0F) CanineLateralRatio = other.CanineLateralRatio;
            if (other.WidthHeightCentralRatio != 0F) WidthHeightCentralRatio = other.WidthHeightCentralRatio;
            if (other.widgetCenter_ != null)
            {
                if (widgetCenter_ == null) WidgetCenter = new Vec2();
                WidgetCenter.MergeFrom(other.WidgetCenter);
            }
            if (other.WidgetShift != 0F) WidgetShift = other.WidgetShift;
            if (other.controls_ != null)
            {
                if (controls_ == null) Controls = new Controls();
                Controls.MergeFrom(other.Controls);
            }
            smileCurveHeight_.Add(other.smileCurveHeight_);
            gingivaCurveHeight_.Add(other.gingivaCurveHeight_);
            if (other.supportLine_ != null)
            {
                if (supportLine_ == null) SupportLine = new SupportLine();
                SupportLine.MergeFrom(other.SupportLine);
            }
            if (other.faceRectangle_ != null)
            {
                if (faceRectangle_ == null) FaceRectangle = new Rectangle();
                FaceRectangle.MergeFrom(other.FaceRectangle);
            }
            if (other.Version.Length != 0) Version = other.Version;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                        eyes_.AddEntriesFrom(ref input, _repeated_eyes_codec);
                        break;
                    case 21:
                        MidlineRotation = input.ReadFloat();
                        break;
                    case 29:
                        InterCanineWidth = input.ReadFloat();
                        break;
                    case 37:
                        LateralCentralRatio = input.ReadFloat();
                        break;
                    case 45:
                        CanineLateralRatio = input.ReadFloat();
                        break;
                    case 53:
                        WidthHeightCentralRatio = input.ReadFloat();
                        break;
                    case 74:
                        if (widgetCenter_ == null) WidgetCenter = new Vec2();
                        input.ReadMessage(WidgetCenter);
                        break;
                    case 85:
                        WidgetShift = input.ReadFloat();
                        break;
                    case 90:
                        if (controls_ == null) Controls = new Controls();
                        input.ReadMessage(Controls);
                        break;
                    case 98:
                    case 101:
                        smileCurveHeight_.AddEntriesFrom(ref input, _repeated_smileCurveHeight_codec);
                        break;
                    case 106:
                    case 109:
                        gingivaCurveHeight_.AddEntriesFrom(ref input, _repeated_gingivaCurveHeight_codec);
                        break;
                    case 114:
                        if (supportLine_ == null) SupportLine = new SupportLine();
                        input.ReadMessage(SupportLine);
                        break;
                    case 122:
                        if (faceRectangle_ == null) FaceRectangle = new Rectangle();
                        input.ReadMessage(FaceRectangle);
                        break;
                    case 130:
                        Version = input.ReadString();
                        break;
                }
            }
        }
    }

    public sealed class QualityIssue : IMessage<QualityIssue>, IMessage, System.IEquatable<QualityIssue>, IDeepCloneable<QualityIssue>, IBufferMessage
    {
        private static readonly MessageParser<QualityIssue> _parser = new MessageParser<QualityIssue>(() => new QualityIssue());

        private UnknownFieldSet _unknownFields;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<QualityIssue> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => SmilephotoV1Reflection.Descriptor.MessageTypes[17];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public QualityIssue()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public QualityIssue(QualityIssue other) : this()
        {
            description_ = other.description_;
            issueCode_ = other.issueCode_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public QualityIssue Clone()
        {
            return new QualityIssue(this);
        }

        public const int DescriptionFieldNumber = 1;
        private string description_ = "";

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Description
        {
            get => description_;
            set => description_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        public const int IssueCodeFieldNumber = 2;
        private QualityIssueCode issueCode_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public QualityIssueCode IssueCode
        {
            get => issueCode_;
            set => issueCode_ = value;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as QualityIssue);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(QualityIssue other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (Description != other.Description) return false;
            if (IssueCode != other.IssueCode) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Description.Length != 0) hash ^= Description.GetHashCode();
            if (IssueCode != default(QualityIssueCode)) hash ^= IssueCode.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (Description.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(Description);
            }
            if (IssueCode != default(QualityIssueCode))
            {
                output.WriteRawTag(16);
                output.WriteEnum((int)IssueCode);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (Description.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Description);
            if (IssueCode != default(QualityIssueCode)) size += 1 + CodedOutputStream.ComputeEnumSize((int)IssueCode);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(QualityIssue other)
        {
            if (other == null) return;
            if (other.Description.Length != 0) Description = other.Description;
            if (other.IssueCode != default(QualityIssueCode)) IssueCode = other.IssueCode;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                        Description = input.ReadString();
                        break;
                    case 16:
                        IssueCode = (QualityIssueCode)input.ReadEnum();
                        break;
                }
            }
        }
    }
}
