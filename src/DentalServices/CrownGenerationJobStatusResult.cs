using System.Net.Http;

using Exocad.DentalCAD.AssetManagement.Search;
using Exocad.ImportExport.Scan;
using Exocad.ImportExport.Scan.Integration;
using Exocad.ImportExport.Contracts;
using Exocad.ImportExport.Contracts.Ortho;
using CaseTypeSmileGallery = DentalConfig.CaseTypeSmileGallery;
using DentalData.Config;
using DentalConfig;
using DentalConfig.OnlineServices.Application;
using DentalConfig.OnlineServices.Application.LicenseData;
using DentalData.LegalDoc;
using DentalData.OnlineServices.Application;
using DentalData.OnlineServices.WindowsUpdate;
using DentalGeneral;
using Exocad.ImportExport;
using Solveren.Rpc.Exocam.Library.V1;
using DentalTools.DentalServerUpload;
using Exocad.DI;
using Exocad.ImportExport.Contracts.Exceptions;
using Solveren.Rpc.Ortho.Implantdesign.V1;
using Solveren.Rpc.Ortho.Library.Newpartiality.V1;
using Solveren.Rpc.Widget.Library.V1;
using ObjectType = Solveren.Rpc.Exodb.Offset.V1.ObjectType;
using Solveren.Rpc.Materials.Library.V1;
using Material = DentalData.DataBaseModel.Materials.Material;
using Solveren.Rpc.Scan.Library.V1;
using Solveren.Rpc.Exohub.V1;
using DentalServices.Interaction;
using DentalData.SQL;
using Fdi = Exocad.ImportExport.Contracts.Fdi;
using MaterialType = Solveren.Rpc.Materials.Library.V1.MaterialType;
using static DentalServices.DentalServiceHealthChecker;
using Solveren.Rpc.Exohub.V2;
using Exocad.Services.OnlineOffsetComparison;
using System.Net.Http.Json;
using Exocad.Security;
using DentalConfig.Licenses;
using Solveren.Rpc.Exodb.Caseidentifiersdatabase.V2;
using ApplicationMetadata = DentalConfig.ApplicationMetadata;
using ObjectType2 = Solveren.Rpc.Exodb.Offset.V2.ObjectType;
using OperationResultStatusType = Solveren.Rpc.Exodb.OperationResultType.V1.OperationResultStatusType;
using System.Windows.Markup;
using DentalConfig.Exceptions;
using Microsoft.IdentityModel.Tokens;
using Exocad.Services.OrthoImplantdesign.v2;
using Grpc.Core;
using static DentalBase.Pontics.IPonticbase;
using Exocad.ImportExport.DataTransfer;
#if SOLVEREN_ENVIRONMENT
#else
using DentalConfig.Modules;
#endif
using Exocad.Services.InitOracyGivenData.Caching;
using Exocad.DentalCAD.ModularArchitecture;
using Solveren.Rpc.Ai.Crowngeneration.V2;

namespace DentalServices
{
    public record CrownGenerationJobStatusResult(string Id, CrownGenerationJobStatus Status);
}
