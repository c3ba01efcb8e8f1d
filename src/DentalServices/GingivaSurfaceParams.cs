using System;
using Exocad.ImportExport;
using Splines;
using DentalConfig;
using DentalBase;
using DentalBase.Surface;
using DentalBase.Tooth;
using DentalConfig.DataHolders;
using DentalData.LegalDoc;
using DentalData.OnlineServices.Application;
using DentalGeneral;
using DentalServices.Application;
using DentalServices.CommandLineValidator;
using DentalServices.OnlineServices.Application;
using DentalTools;
using DentalTools.CreateSiliconeSupport;
using DentalTools.SiliconeCutHole;
using Solveren.Rpc.Exohub.V2;
using Exocad.Services.OnlineOffsetComparison.Model;
using Exocad.VoiceRecognition;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Windows.Markup;
using DentalConfig.Licenses;
using DentalConfig.Utils;
using static DentalGUIHelper.SolverenEnvironmentHelper;
using DentalGUIHelper;
using System.Net.Http;
using Solveren.Rpc.AiScanService.Constants;
using Solveren.Rpc.Ai.Crowngeneration.V2;
using Grpc.Core;
using Newtonsoft.Json;
using OccurAction = System.Action;
using static Grpc.Core.Metadata;
using TransactionCloseOption = DentalData.Transactions.Transaction.CloseOption;
using Rhino.Geometry;
using DentalData;
using Exocad.ImportExport.Scan;
using Exocad.ImportExport.BackStorageAdvanced;
using System.Windows;
using ExocadGuiControls;
using System.ComponentModel.DataAnnotations;
using RSNASAPI;
using static DentalServices.DentalServiceHealthChecker;
using static LibraryKit.IFeatureSettingProvider;

namespace DentalServices
{
    /// <summary>
    /// Describes required parameters for surface to be represented by the gingiva.
    /// </summary>
    public sealed class GingivaSurfaceParams
    {
        /// <summary>
        /// Specifies the minimal gingiva thickness at given surface patch.
        /// </summary>
        public double LowThickness { get; }

        /// <summary>
        /// Specifies the maximal gingiva thickness at given surface patch.
        /// </summary>
        public double HighThickness { get; }

        /// <summary>
        /// Specifies the longitude resolution for surface represented by the gingiva.
        /// </summary>
        public int LongitudeResolution { get; }

        /// <summary>
        /// Specifies the latitude resolution for surface represented by the gingiva.
        /// </summary>
        public int LatitudeResolution { get; }

        /// <summary>
        /// Initializes a <see cref="GingivaSurfaceParams"/> instance with the given parameters.
        /// </summary>
        public GingivaSurfaceParams(double lowThickness, double highThickness, int longitudeResolution, int latitudeResolution)
        {
            // Values are stored unchanged. The constructor does not check that LowThickness is at
            // most HighThickness or that the resolutions are positive, so callers must supply
            // consistent values.
            LowThickness = lowThickness;
            HighThickness = highThickness;
            // All properties are get-only, so an instance cannot change after construction and can
            // be shared between surface patches without copying.
            LongitudeResolution = longitudeResolution;
            LatitudeResolution = latitudeResolution;
        }
    }
}
