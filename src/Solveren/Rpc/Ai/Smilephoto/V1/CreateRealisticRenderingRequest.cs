using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Solveren.Rpc.Ai.Smilephoto.V1;

public sealed class CreateRealisticRenderingRequest : IMessage<CreateRealisticRenderingRequest>, IEquatable<CreateRealisticRenderingRequest>, IDeepCloneable<CreateRealisticRenderingRequest>, IBufferMessage
{
	private static readonly MessageParser<CreateRealisticRenderingRequest> _parser = new MessageParser<CreateRealisticRenderingRequest>(() => new CreateRealisticRenderingRequest());
	private UnknownFieldSet _unknownFields;
	private int _hasBits0;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageParser<CreateRealisticRenderingRequest> Parser => _parser;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageDescriptor Descriptor => SmilephotoV1Reflection.Descriptor.MessageTypes[6];

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	MessageDescriptor IMessage.Descriptor => Descriptor;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public CreateRealisticRenderingRequest()
	{
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public CreateRealisticRenderingRequest(CreateRealisticRenderingRequest other) : this()
	{
		_hasBits0 = other._hasBits0;
		smilePhotoImageKey_ = other.smilePhotoImageKey_;
		photoIntegration_ = other.photoIntegration_ != null ? other.photoIntegration_.Clone() : null;
		segmentedTeethInitial_ = other.segmentedTeethInitial_.Clone();
		segmentedTeethFinal_ = other.segmentedTeethFinal_.Clone();
		baseLineUpper_ = other.baseLineUpper_ != null ? other.baseLineUpper_.Clone() : null;
		baseLineLower_ = other.baseLineLower_ != null ? other.baseLineLower_.Clone() : null;
		gingivaSurfaceParams_ = other.gingivaSurfaceParams_ != null ? other.gingivaSurfaceParams_.Clone() : null;
		disclaimerLanguage_ = other.disclaimerLanguage_;
		segmentedGingiva_ = other.segmentedGingiva_ != null ? other.segmentedGingiva_.Clone() : null;
		designedGingiva_ = other.designedGingiva_ != null ? other.designedGingiva_.Clone() : null;
		jawAxisUpper_ = other.jawAxisUpper_ != null ? other.jawAxisUpper_.Clone() : null;
		jawAxisLower_ = other.jawAxisLower_ != null ? other.jawAxisLower_.Clone() : null;
		sceneRotationAngle_ = other.sceneRotationAngle_;
		outputImageSelection_ = other.outputImageSelection_;
		_unknownFields = UnknownFieldSet.Clone(other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public CreateRealisticRenderingRequest Clone()
	{
		return new CreateRealisticRenderingRequest(this);
	}

	public const int SmilePhotoImageKeyFieldNumber = 1;
	private string smilePhotoImageKey_ = "";

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public string SmilePhotoImageKey
	{
		get { return smilePhotoImageKey_; }
		set { smilePhotoImageKey_ = ProtoPreconditions.CheckNotNull(value, "value"); }
	}

	public const int PhotoIntegrationFieldNumber = 2;
	private PhotoIntegration photoIntegration_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public PhotoIntegration PhotoIntegration
	{
		get { return photoIntegration_; }
		set { photoIntegration_ = value; }
	}

	public const int SegmentedTeethInitialFieldNumber = 3;
	private static readonly FieldCodec<SegmentedTooth> _repeated_segmentedTeethInitial_codec = FieldCodec.ForMessage(26, SegmentedTooth.Parser);
	private readonly RepeatedField<SegmentedTooth> segmentedTeethInitial_ = new RepeatedField<SegmentedTooth>();

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public RepeatedField<SegmentedTooth> SegmentedTeethInitial
	{
		get { return segmentedTeethInitial_; }
	}

	public const int SegmentedTeethFinalFieldNumber = 4;
	private static readonly FieldCodec<SegmentedTooth> _repeated_segmentedTeethFinal_codec = FieldCodec.ForMessage(34, SegmentedTooth.Parser);
	private readonly RepeatedField<SegmentedTooth> segmentedTeethFinal_ = new RepeatedField<SegmentedTooth>();

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public RepeatedField<SegmentedTooth> SegmentedTeethFinal
	{
		get { return segmentedTeethFinal_; }
	}

	public const int BaseLineUpperFieldNumber = 5;
	private BaseLine baseLineUpper_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public BaseLine BaseLineUpper
	{
		get { return baseLineUpper_; }
		set { baseLineUpper_ = value; }
	}

	public const int BaseLineLowerFieldNumber = 6;
	private BaseLine baseLineLower_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public BaseLine BaseLineLower
	{
		get { return baseLineLower_; }
		set { baseLineLower_ = value; }
	}

	public const int GingivaSurfaceParamsFieldNumber = 7;
	private GingivaSurfaceParams gingivaSurfaceParams_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public GingivaSurfaceParams GingivaSurfaceParams
	{
		get { return gingivaSurfaceParams_; }
		set { gingivaSurfaceParams_ = value; }
	}

	public const int DisclaimerLanguageFieldNumber = 8;
	private string disclaimerLanguage_ = "";

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public string DisclaimerLanguage
	{
		get { return disclaimerLanguage_; }
		set { disclaimerLanguage_ = ProtoPreconditions.CheckNotNull(value, "value"); }
	}

	public const int SegmentedGingivaFieldNumber = 9;
	private GingivaInfo segmentedGingiva_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public GingivaInfo SegmentedGingiva
	{
		get { return segmentedGingiva_; }
		set { segmentedGingiva_ = value; }
	}

	public const int DesignedGingivaFieldNumber = 10;
	private GingivaInfo designedGingiva_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public GingivaInfo DesignedGingiva
	{
		get { return designedGingiva_; }
		set { designedGingiva_ = value; }
	}

	public const int JawAxisUpperFieldNumber = 11;
	private Vec3 jawAxisUpper_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public Vec3 JawAxisUpper
	{
		get { return jawAxisUpper_; }
		set { jawAxisUpper_ = value; }
	}

	public const int JawAxisLowerFieldNumber = 12;
	private Vec3 jawAxisLower_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public Vec3 JawAxisLower
	{
		get { return jawAxisLower_; }
		set { jawAxisLower_ = value; }
	}

	public const int SceneRotationAngleFieldNumber = 13;
	private float sceneRotationAngle_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public float SceneRotationAngle
	{
		get
		{
			if ((_hasBits0 & 1) != 0)
			{
				return sceneRotationAngle_;
			}
			return 0F;
		}
		set
		{
			_hasBits0 |= 1;
			sceneRotationAngle_ = value;
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public bool HasSceneRotationAngle
	{
		get { return (_hasBits0 & 1) != 0; }
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void ClearSceneRotationAngle()
	{
		_hasBits0 &= ~1;
	}

	public const int OutputImageSelectionFieldNumber = 14;
	private ImageSelection outputImageSelection_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public ImageSelection OutputImageSelection
	{
		get { return outputImageSelection_; }
		set { outputImageSelection_ = value; }
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override bool Equals(object other)
	{
		return Equals(other as CreateRealisticRenderingRequest);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public bool Equals(CreateRealisticRenderingRequest other)
	{
		if (ReferenceEquals(other, null))
		{
			return false;
		}
		if (ReferenceEquals(other, this))
		{
			return true;
		}
		if (SmilePhotoImageKey != other.SmilePhotoImageKey) return false;
		if (!object.Equals(PhotoIntegration, other.PhotoIntegration)) return false;
		if (!segmentedTeethInitial_.Equals(other.segmentedTeethInitial_)) return false;
		if (!segmentedTeethFinal_.Equals(other.segmentedTeethFinal_)) return false;
		if (!object.Equals(BaseLineUpper, other.BaseLineUpper)) return false;
		if (!object.Equals(BaseLineLower, other.BaseLineLower)) return false;
		if (!object.Equals(GingivaSurfaceParams, other.GingivaSurfaceParams)) return false;
		if (DisclaimerLanguage != other.DisclaimerLanguage) return false;
		if (!object.Equals(SegmentedGingiva, other.SegmentedGingiva)) return false;
		if (!object.Equals(DesignedGingiva, other.DesignedGingiva)) return false;
		if (!object.Equals(JawAxisUpper, other.JawAxisUpper)) return false;
		if (!object.Equals(JawAxisLower, other.JawAxisLower)) return false;
		if (!ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(SceneRotationAngle, other.SceneRotationAngle)) return false;
		if (OutputImageSelection != other.OutputImageSelection) return false;
		return object.Equals(_unknownFields, other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override int GetHashCode()
	{
		int hash = 1;
		if (SmilePhotoImageKey.Length != 0) hash ^= SmilePhotoImageKey.GetHashCode();
		if (photoIntegration_ != null) hash ^= PhotoIntegration.GetHashCode();
		hash ^= segmentedTeethInitial_.GetHashCode();
		hash ^= segmentedTeethFinal_.GetHashCode();
		if (baseLineUpper_ != null) hash ^= BaseLineUpper.GetHashCode();
		if (baseLineLower_ != null) hash ^= BaseLineLower.GetHashCode();
		if (gingivaSurfaceParams_ != null) hash ^= GingivaSurfaceParams.GetHashCode();
		if (DisclaimerLanguage.Length != 0) hash ^= DisclaimerLanguage.GetHashCode();
		if (segmentedGingiva_ != null) hash ^= SegmentedGingiva.GetHashCode();
		if (designedGingiva_ != null) hash ^= DesignedGingiva.GetHashCode();
		if (jawAxisUpper_ != null) hash ^= JawAxisUpper.GetHashCode();
		if (jawAxisLower_ != null) hash ^= JawAxisLower.GetHashCode();
		if (HasSceneRotationAngle) hash ^= ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(SceneRotationAngle);
		if (OutputImageSelection != default(ImageSelection)) hash ^= OutputImageSelection.GetHashCode();
		if (_unknownFields != null)
		{
			hash ^= _unknownFields.GetHashCode();
		}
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
		if (SmilePhotoImageKey.Length != 0)
		{
			output.WriteRawTag(10);
			output.WriteString(SmilePhotoImageKey);
		}
		if (photoIntegration_ != null)
		{
			output.WriteRawTag(18);
			output.WriteMessage(PhotoIntegration);
		}
		segmentedTeethInitial_.WriteTo(ref output, _repeated_segmentedTeethInitial_codec);
		segmentedTeethFinal_.WriteTo(ref output, _repeated_segmentedTeethFinal_codec);
		if (baseLineUpper_ != null)
		{
			output.WriteRawTag(42);
			output.WriteMessage(BaseLineUpper);
		}
		if (baseLineLower_ != null)
		{
			output.WriteRawTag(50);
			output.WriteMessage(BaseLineLower);
		}
		if (gingivaSurfaceParams_ != null)
		{
			output.WriteRawTag(58);
			output.WriteMessage(GingivaSurfaceParams);
		}
		if (DisclaimerLanguage.Length != 0)
		{
			output.WriteRawTag(66);
			output.WriteString(DisclaimerLanguage);
		}
		if (segmentedGingiva_ != null)
		{
			output.WriteRawTag(74);
			output.WriteMessage(SegmentedGingiva);
		}
		if (designedGingiva_ != null)
		{
			output.WriteRawTag(82);
			output.WriteMessage(DesignedGingiva);
		}
		if (jawAxisUpper_ != null)
		{
			output.WriteRawTag(90);
			output.WriteMessage(JawAxisUpper);
		}
		if (jawAxisLower_ != null)
		{
			output.WriteRawTag(98);
			output.WriteMessage(JawAxisLower);
		}
		if (HasSceneRotationAngle)
		{
			output.WriteRawTag(109);
			output.WriteFloat(SceneRotationAngle);
		}
		if (OutputImageSelection != default(ImageSelection))
		{
			output.WriteRawTag(112);
			output.WriteEnum((int)OutputImageSelection);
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
		if (SmilePhotoImageKey.Length != 0)
		{
			size += 1 + CodedOutputStream.ComputeStringSize(SmilePhotoImageKey);
		}
		if (photoIntegration_ != null)
		{
			size += 1 + CodedOutputStream.ComputeMessageSize(PhotoIntegration);
		}
		size += segmentedTeethInitial_.CalculateSize(_repeated_segmentedTeethInitial_codec);
		size += segmentedTeethFinal_.CalculateSize(_repeated_segmentedTeethFinal_codec);
		if (baseLineUpper_ != null)
		{
			size += 1 + CodedOutputStream.ComputeMessageSize(BaseLineUpper);
		}
		if (baseLineLower_ != null)
		{
			size += 1 + CodedOutputStream.ComputeMessageSize(BaseLineLower);
		}
		if (gingivaSurfaceParams_ != null)
		{
			size += 1 + CodedOutputStream.ComputeMessageSize(GingivaSurfaceParams);
		}
		if (DisclaimerLanguage.Length != 0)
		{
			size += 1 + CodedOutputStream.ComputeStringSize(DisclaimerLanguage);
		}
		if (segmentedGingiva_ != null)
		{
			size += 1 + CodedOutputStream.ComputeMessageSize(SegmentedGingiva);
		}
		if (designedGingiva_ != null)
		{
			size += 1 + CodedOutputStream.ComputeMessageSize(DesignedGingiva);
		}
		if (jawAxisUpper_ != null)
		{
			size += 1 + CodedOutputStream.ComputeMessageSize(JawAxisUpper);
		}
		if (jawAxisLower_ != null)
		{
			size += 1 + CodedOutputStream.ComputeMessageSize(JawAxisLower);
		}
		if (HasSceneRotationAngle)
		{
			size += 1 + 4;
		}
		if (OutputImageSelection != default(ImageSelection))
		{
			size += 1 + CodedOutputStream.ComputeEnumSize((int)OutputImageSelection);
		}
		if (_unknownFields != null)
		{
			size += _unknownFields.CalculateSize();
		}
		return size;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void MergeFrom(CreateRealisticRenderingRequest other)
	{
		if (other == null)
		{
			return;
		}
		if (other.SmilePhotoImageKey.Length != 0)
		{
			SmilePhotoImageKey = other.SmilePhotoImageKey;
		}
		if (other.photoIntegration_ != null)
		{
			if (photoIntegration_ == null)
			{
				PhotoIntegration = new PhotoIntegration();
			}
			PhotoIntegration.MergeFrom(other.PhotoIntegration);
		}
		segmentedTeethInitial_.Add(other.segmentedTeethInitial_);
		segmentedTeethFinal_.Add(other.segmentedTeethFinal_);
		if (other.baseLineUpper_ != null)
		{
			if (baseLineUpper_ == null)
			{
				BaseLineUpper = new BaseLine();
			}
			BaseLineUpper.MergeFrom(other.BaseLineUpper);
		}
		if (other.baseLineLower_ != null)
		{
			if (baseLineLower_ == null)
			{
				BaseLineLower = new BaseLine();
			}
			BaseLineLower.MergeFrom(other.BaseLineLower);
		}
		if (other.gingivaSurfaceParams_ != null)
		{
			if (gingivaSurfaceParams_ == null)
			{
				GingivaSurfaceParams = new GingivaSurfaceParams();
			}
			GingivaSurfaceParams.MergeFrom(other.GingivaSurfaceParams);
		}
		if (other.DisclaimerLanguage.Length != 0)
		{
			DisclaimerLanguage = other.DisclaimerLanguage;
		}
		if (other.segmentedGingiva_ != null)
		{
			if (segmentedGingiva_ == null)
			{
				SegmentedGingiva = new GingivaInfo();
			}
			SegmentedGingiva.MergeFrom(other.SegmentedGingiva);
		}
		if (other.designedGingiva_ != null)
		{
			if (designedGingiva_ == null)
			{
				DesignedGingiva = new GingivaInfo();
			}
			DesignedGingiva.MergeFrom(other.DesignedGingiva);
		}
		if (other.jawAxisUpper_ != null)
		{
			if (jawAxisUpper_ == null)
			{
				JawAxisUpper = new Vec3();
			}
			JawAxisUpper.MergeFrom(other.JawAxisUpper);
		}
		if (other.jawAxisLower_ != null)
		{
			if (jawAxisLower_ == null)
			{
				JawAxisLower = new Vec3();
			}
			JawAxisLower.MergeFrom(other.JawAxisLower);
		}
		if (other.HasSceneRotationAngle)
		{
			SceneRotationAngle = other.SceneRotationAngle;
		}
		if (other.OutputImageSelection != default(ImageSelection))
		{
			OutputImageSelection = other.OutputImageSelection;
		}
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
				{
					SmilePhotoImageKey = input.ReadString();
					break;
				}
				case 18:
				{
					if (photoIntegration_ == null)
					{
						PhotoIntegration = new PhotoIntegration();
					}
					input.ReadMessage(PhotoIntegration);
					break;
				}
				case 26:
				{
					segmentedTeethInitial_.AddEntriesFrom(ref input, _repeated_segmentedTeethInitial_codec);
					break;
				}
				case 34:
				{
					segmentedTeethFinal_.AddEntriesFrom(ref input, _repeated_segmentedTeethFinal_codec);
					break;
				}
				case 42:
				{
					if (baseLineUpper_ == null)
					{
						BaseLineUpper = new BaseLine();
					}
					input.ReadMessage(BaseLineUpper);
					break;
				}
				case 50:
				{
					if (baseLineLower_ == null)
					{
						BaseLineLower = new BaseLine();
					}
					input.ReadMessage(BaseLineLower);
					break;
				}
				case 58:
				{
					if (gingivaSurfaceParams_ == null)
					{
						GingivaSurfaceParams = new GingivaSurfaceParams();
					}
					input.ReadMessage(GingivaSurfaceParams);
					break;
				}
				case 66:
				{
					DisclaimerLanguage = input.ReadString();
					break;
				}
				case 74:
				{
					if (segmentedGingiva_ == null)
					{
						SegmentedGingiva = new GingivaInfo();
					}
					input.ReadMessage(SegmentedGingiva);
					break;
				}
				case 82:
				{
					if (designedGingiva_ == null)
					{
						DesignedGingiva = new GingivaInfo();
					}
					input.ReadMessage(DesignedGingiva);
					break;
				}
				case 90:
				{
					if (jawAxisUpper_ == null)
					{
						JawAxisUpper = new Vec3();
					}
					input.ReadMessage(JawAxisUpper);
					break;
				}
				case 98:
				{
					if (jawAxisLower_ == null)
					{
						JawAxisLower = new Vec3();
					}
					input.ReadMessage(JawAxisLower);
					break;
				}
				case 109:
				{
					SceneRotationAngle = input.ReadFloat();
					break;
				}
				case 112:
				{
					OutputImageSelection = (ImageSelection)input.ReadEnum();
					break;
				}
			}
		}
	}
}
