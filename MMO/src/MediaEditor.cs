using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace MMO
{
    public class MediaEditor : System.Drawing.Design.UITypeEditor
    {
        protected string mediaFolder = null;

        public MediaEditor()
        {
            // The default folder is the one holding the open map file.
            mediaFolder = Path.GetDirectoryName(MainForm.map.MapFilePath);
        }

        public MediaEditor(string mediaFolder)
        {
            this.mediaFolder = mediaFolder;
        }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            string fileName = context.PropertyDescriptor.GetValue(context.Instance) as string;
            // An unset value, or no folder for an unsaved map, offers no button.
            if (fileName == null || mediaFolder == null)
                return base.GetEditStyle(context);
            // Any directory in the stored value is dropped and the name is resolved against
            // mediaFolder.
            string absolutePath = Path.Combine(mediaFolder, Path.GetFileName(fileName));
            if (File.Exists(absolutePath))
            {
                // Modal only when the file exists, so the grid offers the button just for media
                // that can be opened.
                return System.Drawing.Design.UITypeEditorEditStyle.Modal;
            }
            return base.GetEditStyle(context);
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            string fileName = context.PropertyDescriptor.GetValue(context.Instance) as string;
            string absolutePath = Path.Combine(mediaFolder, Path.GetFileName(fileName));
            if (File.Exists(absolutePath))
            {
                // Opens the file with the shell's associated application. The property value
                // itself is returned unchanged. Mono cannot shell-open a data file, so on Linux
                // the desktop's opener is asked.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    System.Diagnostics.Process.Start("xdg-open", "\"" + absolutePath + "\"");
                else
                    System.Diagnostics.Process.Start(absolutePath);
            }
            return fileName;
        }
    }
}
