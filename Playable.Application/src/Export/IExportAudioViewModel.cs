/*
 * Holds the editable export choices (time range, file type extension, directory and filename) and
 * reports each text change and each validity change through events, so a dialog can stay in step
 * without polling.
 */
using Playable.Application.Events;
using Playable.Domain;
using System;

namespace Playable.Application.Export
{
	public interface IExportAudioViewModel
	{
        event EventHandler<EventArgs<string>> SelectedFileTypeExtensionChanged;
        event EventHandler<EventArgs<string>> ExportDirectoryChanged;
        event EventHandler<EventArgs<string>> ExportFilenameChanged;
        event EventHandler<EventArgs<string>> ExportFilenameWarningTextChanged;
        event EventHandler<EventArgs<bool>> IsValidChanged;

        bool IsValid { get; }
		bool AllowSelectionOption { get; }
        TimeRangeOption SelectedTimeRangeOption { get; set; }
        string[] FileTypeExtensions { get; }
        string SelectedFileTypeExtension { get; set; }
        string ExportDirectory { get; set; }
        string ExportFilename { get; set; }
        string ExportFilePath { get; }
        /// <summary>
        /// Empty or not, this text pairs with ExportFilenameWarningTextChanged above.
        /// </summary>
        string ExportFilenameWarningText { get; }
        /// <summary>
        /// Called by the view when the user asks to pick a file path.
        /// </summary>
        void FilePathRequested();
	}
}
