-- Lightroom export plug-in of <appName>; the placeholders are filled in when the editor installs it.
return {
	LrSdkVersion = 6.0,
	LrSdkMinimumVersion = 6.0,
	LrToolkitIdentifier = 'com.<spacelessAppName>.export',
	LrPluginName = '<appName>',
	LrExportServiceProvider = {
		title = '<appName>',
		file = 'ExportServiceProvider.lua',
	},
}
