/*
 * Backs the export audio dialog by keeping a directory, a filename and a selected file type in
 * step and deriving the full export path from them. Changing the type rewrites the filename's
 * extension, and typing a filename with a known extension selects that type; equality checks in
 * both setters end this mutual update. Each new path refreshes an overwrite warning, checked on
 * disk or in the cloud, and the IsValid flag. Change events let the view follow every field, and
 * FilePathRequested lets a save dialog set both directory and filename in one step.
 */
using System;
using System.Linq;
using Playable.Application.Audio;
using Playable.Application.Events;
using Playable.Application.Files;
using Playable.Application.Settings;
using Playable.Common;
using Path = System.IO.Path;

namespace Playable.Application.Export
{
    internal class ExportAudioViewModel : IExportAudioViewModel
    {
        private readonly IFileService _fileService;
        private string _exportDirectory = "";
        private string _exportFilename = "";
        private string _exportFilePath = "";
        private string? _selectedFileTypeExtension;
        private string? _exportFilenameWarningText;
        private bool _isValid;

        public event EventHandler<EventArgs<string?>>? SelectedFileTypeExtensionChanged;
        public event EventHandler<EventArgs<string>>? ExportDirectoryChanged;
        public event EventHandler<EventArgs<string>>? ExportFilenameChanged;
        public event EventHandler<EventArgs<string?>>? ExportFilenameWarningTextChanged;
        public event EventHandler<EventArgs<bool>>? IsValidChanged;

        /// <summary>
        /// Order matters here: the directory and the type list must be set before the extension is
        /// chosen, and the extension must be chosen before the initial filename, which is built
        /// from all of them.
        /// </summary>
        public ExportAudioViewModel(IFileService fileService, IUserSettingsProvider userSettingsProvider,
            string sourceTrackFilePath, bool allowSelectionOption,
            Domain.TimeRangeOption selectedTimeRangeOption, IExportFormatProvider exportFormatProvider,
            IExportSettings exportSettings)
        {
            _fileService = fileService;
            // Falls back to the source track's folder when no export directory has been
            // remembered.
            ExportDirectory = userSettingsProvider.Settings.LastUsedExportDirectory ??
                              Path.GetDirectoryName(sourceTrackFilePath);
            FileTypeExtensions = exportFormatProvider.FileTypeExtensions;
            SelectedFileTypeExtension = exportSettings.LastUsedExportFileTypeExtensionOrDefault;
            ExportFilename = GetExportFilename(sourceTrackFilePath);
            AllowSelectionOption = allowSelectionOption;
            SelectedTimeRangeOption = selectedTimeRangeOption;
        }

        public bool AllowSelectionOption { get; }
        public Domain.TimeRangeOption SelectedTimeRangeOption { get; set; }
        public string[] FileTypeExtensions { get; }

        public string? SelectedFileTypeExtension
        {
            get => _selectedFileTypeExtension;
            set
            {
                if (_selectedFileTypeExtension == value)
                    return;
                _selectedFileTypeExtension = value;
                UpdateFilenameFromSelectedFileTypeExtension();
                SelectedFileTypeExtensionChanged?.Invoke(this, new EventArgs<string?>(_selectedFileTypeExtension));
            }
        }

        private void UpdateFilenameFromSelectedFileTypeExtension()
        {
            // Filenames that PathUtils rejects are left as typed instead of being given an
            // extension.
            if (!PathUtils.IsValidFilename(ExportFilename))
                return;
            ExportFilename = ExportFilename.WithExtension(SelectedFileTypeExtension!);
        }

        public string ExportDirectory
        {
            get => _exportDirectory;
            set
            {
                if (_exportDirectory == value)
                    return;
                _exportDirectory = value;
                UpdateExportFilePath();
                ExportDirectoryChanged?.Invoke(this, new EventArgs<string>(_exportDirectory));
            }
        }

        public string ExportFilename
        {
            get => _exportFilename;
            set
            {
                // Trimmed first, so edits that only add surrounding whitespace compare equal and
                // raise nothing.
                value = value.Trim();
                if (_exportFilename == value)
                    return;
                _exportFilename = value;
                // Runs before the path update, so a typed extension can switch the type and
                // rewrite the filename first; the outer call then raises ExportFilenameChanged
                // with the final name.
                UpdateSelectedFileTypeExtensionFromFilename();
                UpdateExportFilePath();
                ExportFilenameChanged?.Invoke(this, new EventArgs<string>(_exportFilename));
            }
        }

        private void UpdateExportFilePath()
        {
            // No path is built until a type has been selected.
            if (_selectedFileTypeExtension == null)
                return;
            ExportFilePath = Path
                .Combine(ExportDirectory, ExportFilename)
                .WithExtension(_selectedFileTypeExtension);
        }

        public string? ExportFilenameWarningText
        {
            get => _exportFilenameWarningText;
            private set
            {
                if (_exportFilenameWarningText == value)
                    return;
                _exportFilenameWarningText = value;
                ExportFilenameWarningTextChanged?.Invoke(this, new EventArgs<string?>(_exportFilenameWarningText));
            }
        }

        public string ExportFilePath
        {
            get => _exportFilePath;
            private set
            {
                if (_exportFilePath == value)
                    return;
                _exportFilePath = value;
                // Warning and validity are refreshed only when the path actually changes.
                UpdateWarningText();
                UpdateIsValid();
            }
        }

        public void FilePathRequested()
        {
            // Expects a selected type; the save dialog offers only that type and starts at the
            // current path.
            var availableFileType = new FileType(SelectedFileTypeExtension!);
            var filePath = _fileService.GetSaveAsFilePathOrNull(availableFileType,
                ExportFilePath, "Export Audio As", "OK");

            // A null result means the dialog was dismissed, so nothing changes.
            if (filePath == null)
                return;

            var exportDirectory = Path.GetDirectoryName(filePath) ?? "";
            // The directory is stored with a trailing separator; setting the filename afterwards
            // may also switch the selected type.
            ExportDirectory = exportDirectory.EndingWithDirectorySeparator();
            var filename = Path.GetFileName(filePath);
            ExportFilename = filename;
        }

        private void UpdateWarningText()
        {
            var exists = _fileService.FileExistsOnDiskOrInCloud(ExportFilePath);
            ExportFilenameWarningText = exists ? "This file already exists and will be overwritten" : null;
        }

        private void UpdateIsValid()
        {
            // Validity depends only on the filename, not on the directory or on whether the file
            // exists.
            IsValid = PathUtils.IsValidFilename(ExportFilename);
        }

        public bool IsValid
        {
            get => _isValid;
            private set
            {
                if (_isValid == value)
                    return;
                _isValid = value;
                IsValidChanged?.Invoke(this, new EventArgs<bool>(_isValid));
            }
        }

        private void UpdateSelectedFileTypeExtensionFromFilename()
        {
            var filenameExtension = PathUtils.GetNonDottedExtension(ExportFilename);
            // The match is case-insensitive, so "WAV" selects an offered "wav"; an unknown
            // extension leaves the selection unchanged.
            var extension = FileTypeExtensions.FirstOrDefault(x =>
                x.Equals(filenameExtension, StringComparison.OrdinalIgnoreCase));
            if (extension != null)
                SelectedFileTypeExtension = extension;
        }

        private string GetExportFilename(string sourceTrackFilePath)
        {
            var filename = Path.GetFileNameWithoutExtension(sourceTrackFilePath) +
                           " export." + SelectedFileTypeExtension;
            // The candidate is the source file's name plus " export" and the selected extension,
            // and it is passed with the directory to the file service's GetUniqueFilename.
            return _fileService.GetUniqueFilename(ExportDirectory, filename);
        }
    }
}
