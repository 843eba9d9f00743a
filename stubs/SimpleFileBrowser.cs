// Stand-in for the SimpleFileBrowser plug-in's dialog: it prints its title and filters, and takes the
// path from the next line of standard input; an empty line (or the end of input) cancels.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SimpleFileBrowser
{
    public class FileBrowser
    {
        public enum PickMode { Files, Folders, FilesAndFolders }

        public delegate void OnSuccess(string[] paths);
        public delegate void OnCancel();

        public class Filter
        {
            public readonly string name;
            public readonly string[] extensions;

            public Filter(string name, params string[] extensions)
            {
                this.name = name;
                this.extensions = extensions;
            }

            public override string ToString() => name + " (" + string.Join(", ", extensions) + ")";
        }

        private static List<Filter> filters = new List<Filter>();
        private static string defaultFilter;
        private static string[] excludedExtensions = new string[0];

        /// <summary>
        /// The showAllFilesFilter argument is ignored in this stub, whereas the plug-in adds an
        /// all-files filter when it is true.
        /// </summary>
        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters)
        {
            FileBrowser.filters = filters.ToList();
        }

        public static bool SetDefaultFilter(string defaultFilter)
        {
            FileBrowser.defaultFilter = defaultFilter;
            return true;
        }

        public static void SetExcludedExtensions(params string[] excludedExtensions)
        {
            FileBrowser.excludedExtensions = excludedExtensions;
        }

        /// <summary>
        /// This stub ignores the pick mode, multi-selection and initial path, and it calls back
        /// before returning. The plug-in opens its dialog and calls back later.
        /// </summary>
        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Save", string saveButtonText = "Save")
        {
            return ShowDialog(onSuccess, onCancel, title, saveButtonText);
        }

        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Load", string loadButtonText = "Select")
        {
            return ShowDialog(onSuccess, onCancel, title, loadButtonText);
        }

        private static bool ShowDialog(OnSuccess onSuccess, OnCancel onCancel, string title, string buttonText)
        {
            Console.WriteLine("== " + title + " ==");
            Console.WriteLine("Filters: " + string.Join("; ", filters) + (defaultFilter != null ? ", default " + defaultFilter : "")
                + (excludedExtensions.Length > 0 ? ", hiding " + string.Join(" ", excludedExtensions) : ""));
            Console.WriteLine("Type a path and Enter to " + buttonText + ", or an empty line to cancel:");
            string path = Console.In.ReadLine();
            if (string.IsNullOrWhiteSpace(path))
            {
                onCancel?.Invoke();
            }
            else
            {
                onSuccess(new[] { path.Trim() });
            }
            return true;
        }
    }
}
