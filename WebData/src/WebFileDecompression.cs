using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Lzw;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;

namespace WebData {
  //
  // Extracts the files of a downloaded archive: Unix compress (.Z), gzip, zip, tar and the
  // compressed tar forms
  //
  public class WebFileDecompression
  {
    public enum CompressionType {
      None, Z, GZip, Zip, Tar, TarZ, TarGZip
    };

    /// <summary>
    /// Extracts fileName into targetFolder and returns the extracted files, or null when the
    /// receiver of a progress report cancels. A single compressed file loses its compression
    /// extension (site0010.24d.Z gives site0010.24d); archive members keep their names without
    /// their folders. A file that is not compressed is returned as it is.
    /// </summary>
    public static List<string> Decompress(string fileName, CompressionType type, string targetFolder, WebFileDownloadEventHandler progress) {
      List<string> files = new List<string>();
      if(type == CompressionType.None) {
        files.Add(fileName);
        return files;
      }

      using(FileStream input = File.OpenRead(fileName)) {
        WebProgressReport report = new WebProgressReport(progress, WebFileDownloadStatus.OperationStep.Decompressing, fileName, input.Length);
        Stream stream = input;
        if(type == CompressionType.Z || type == CompressionType.TarZ) {
          stream = new LzwInputStream(input);
        }
        else if(type == CompressionType.GZip || type == CompressionType.TarGZip) {
          stream = new GZipInputStream(input);
        }

        if(type == CompressionType.Tar || type == CompressionType.TarZ || type == CompressionType.TarGZip) {
          using(TarInputStream tar = new TarInputStream(stream, Encoding.ASCII)) {
            TarEntry entry;
            while((entry = tar.GetNextEntry()) != null) {
              if(!entry.IsDirectory && !Extract(tar, input, Path.Combine(targetFolder, Path.GetFileName(entry.Name)), files, report)) {
                return null;
              }
            }
          }
        }
        else if(type == CompressionType.Zip) {
          using(ZipInputStream zip = new ZipInputStream(input)) {
            ZipEntry entry;
            while((entry = zip.GetNextEntry()) != null) {
              if(entry.IsFile && !Extract(zip, input, Path.Combine(targetFolder, Path.GetFileName(entry.Name)), files, report)) {
                return null;
              }
            }
          }
        }
        else {
          using(stream) {
            if(!Extract(stream, input, Path.Combine(targetFolder, Path.GetFileNameWithoutExtension(fileName)), files, report)) {
              return null;
            }
          }
        }
      }
      return files;
    }

    /// <summary>
    /// Copies the current content of stream to targetFile, reporting progress as the share of the
    /// compressed input read so far. Returns false when cancelled.
    /// </summary>
    private static bool Extract(Stream stream, FileStream input, string targetFile, List<string> files, WebProgressReport report) {
      byte[] buffer = new byte[16384];
      using(FileStream output = File.Create(targetFile)) {
        int count;
        do {
          if(report.Raise(input.Position)) {
            return false;
          }
          count = stream.Read(buffer, 0, buffer.Length);
          output.Write(buffer, 0, count);
        } while(count > 0);
      }
      files.Add(targetFile);
      return true;
    }
  }

  //
  // Raises download or decompression progress as fresh status objects, at most once per percent
  // or per tenth of a second, and hands back the receiver's cancel request
  //
  internal class WebProgressReport
  {
    private WebFileDownloadEventHandler handler;
    private WebFileDownloadStatus.OperationStep step;
    private string fileName;
    private long fileSize;
    private int lastPercentage = int.MinValue;
    private DateTime lastTime = DateTime.MinValue;

    public WebProgressReport(WebFileDownloadEventHandler handler, WebFileDownloadStatus.OperationStep step, string fileName, long fileSize)
    {
      this.handler = handler;
      this.step = step;
      this.fileName = fileName;
      this.fileSize = fileSize;
    }

    public bool Raise(long done) {
      if(handler == null) {
        return false;
      }
      WebFileDownloadStatus status = new WebFileDownloadStatus(step, fileName, fileSize, done);
      DateTime now = DateTime.UtcNow;
      if(status.ProgressPercentage == lastPercentage && (now - lastTime).TotalMilliseconds < 100) {
        return false;
      }
      lastPercentage = status.ProgressPercentage;
      lastTime = now;
      handler(status);
      return status.Cancel;
    }
  }
}
