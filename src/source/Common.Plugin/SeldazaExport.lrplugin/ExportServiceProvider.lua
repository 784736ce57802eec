-- Hands the rendered photos to <appName> and adds the photo it edited to the catalog.
local LrApplication = import 'LrApplication'
local LrFileUtils = import 'LrFileUtils'
local LrPathUtils = import 'LrPathUtils'
local LrStringUtils = import 'LrStringUtils'
local LrTasks = import 'LrTasks'

local appPath = "<pluginPath>"

return {
	processRenderedPhotos = function(functionContext, exportContext)
		local tempDir = LrPathUtils.getStandardFilePath('temp')
		local listPath = LrPathUtils.child(tempDir, '<spacelessAppName>Images.txt')
		local importPath = LrPathUtils.child(tempDir, '<spacelessAppName>Import.txt')

		local paths = {}
		for _, rendition in exportContext:renditions() do
			local success, path = rendition:waitForRender()
			if success then
				paths[#paths + 1] = path
			end
		end
		local listFile = io.open(listPath, 'w')
		listFile:write(table.concat(paths, '\n'))
		listFile:close()
		LrFileUtils.delete(importPath)

		local command = '"' .. appPath .. '" lightroom -MPFilePath ' .. LrStringUtils.encodeBase64(listPath)
			.. ' -MPImportResPath ' .. LrStringUtils.encodeBase64(importPath)
		if WIN_ENV then
			command = '"' .. command .. '"'
		end
		LrTasks.execute(command)

		if LrFileUtils.exists(importPath) then
			local importedPath = LrFileUtils.readFile(importPath)
			local catalog = LrApplication.activeCatalog()
			catalog:withWriteAccessDo('Import ' .. LrPathUtils.leafName(importedPath), function()
				catalog:addPhoto(importedPath)
			end)
			LrFileUtils.delete(importPath)
		end
	end,
}
