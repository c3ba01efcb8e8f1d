/*
 * Collects the parameters of a legal document request, filled either field by field or from
 * application settings. The settings constructor first runs the parameterless one, and then
 * SetDefaultsFromRunningSoftware overwrites version, build, language and the four identifiers. The
 * "gmbh" entity default therefore survives only when no settings are applied.
 */
using System;
using System.Collections.Generic;


namespace DentalServices.LegalDoc
{
	public class LegalDocumentRequestParams
	{
		public LegalDocumentRequestParams()
		{
			RequestedDocuments = null;
			Entity = "gmbh";
		}

		public LegalDocumentRequestParams(DentalConfig.ApplicationSettingsProviderBase appSettings) : this()
		{
			SetDefaultsFromRunningSoftware(appSettings);
		}

		public void SetDefaultsFromRunningSoftware(DentalConfig.ApplicationSettingsProviderBase? appSettings = null)
		{
			// Without an argument, it falls back to the global application settings.
			appSettings ??= DentalConfig.ConfigBase.ApplicationSettings;

			Version version = appSettings.AssemblyForVersion.GetName().Version!;
			this.ProductVersionString = $"{version.Major}.{version.Minor}";
			this.EngineBuild = appSettings.EngineBuild;
			this.LanguageId = appSettings.LanguageId;
			this.ChannelId = "release";
			this.LicenseModel = "any";
			this.BrandingId = "generic";
			// Product and RequestedDocuments are left as they were.
			this.Entity = "";

			// CAD settings replace the channel, license, branding and entity values just set with
			// their own.
			if(appSettings is DentalData.ApplicationSettingsProviderCAD cadSettings)
			{
				ChannelId = cadSettings.CloudLegalDocumentChannelId;
				LicenseModel = cadSettings.CloudLegalDocumentClientLicenseModel;
				BrandingId =  cadSettings.CloudLegalDocumentClientBrandingId;
				Entity = cadSettings.CloudLegalDocumentClientEntity;
			}
		}

		public LegalDocumentRequestParams(string product, string brandingId, string channelId, string languageId, string productVersionString, int engineBuild, string licenseModel, string entity, List<LegalDocType> requestedDocuments)
		{
			this.Product = product;
			this.BrandingId = brandingId;
			this.ChannelId = channelId;
			this.LanguageId = languageId;
			this.ProductVersionString = productVersionString;
			this.EngineBuild = engineBuild;
			this.LicenseModel = licenseModel;
			this.Entity = entity;
			this.RequestedDocuments = requestedDocuments;

		}

		public string? Product { get; set; }
		public string? BrandingId { get; set; }
		public string? ChannelId { get; set; } 
		public string? LanguageId { get; set; }
		public string? ProductVersionString { get; set; }
		public int EngineBuild { get; set; }
		public string? LicenseModel { get; set; }
		public string? Entity { get; set; }
        public List<LegalDocType>? RequestedDocuments { get; set; }
	}
}
