/*
 * Direct calls to helper code with no HTTP involved: slugs, hashing and tokens, base64 checks and
 * decoding into files, the check that declared formats match uploaded files, resource translation,
 * and video conversion through ffmpeg. The ffmpeg test creates its input with the ffmpeg binary on
 * the path, points FFmpegConfigurator at a wrapper script by changing the working directory, and
 * sets the configuration back afterwards. It also changes the process's current directory, which
 * other code in the same process can see while it runs.
 */
using Xunit;
using System.Diagnostics;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Ffmpeg;
using Com.Brimedor.Infrastructure.Helpers;
using Microsoft.AspNetCore.Http;

namespace Com.Brimedor.Tests;

using Utils = Com.Brimedor.Infrastructure.Helpers.Utils;

/// <summary>FileManager, Utils, ResourceHelper and FFmpegConfigurator as the program calls them.</summary>
[Collection("app")]
public class HelpersTests
{
    [Fact]
    public void Utils_SlugifyHashToken()
    {
        // The expected slug is lowercase and unaccented, the double space becomes a single hyphen
        // and the "!" is dropped; null gives an empty string instead of throwing.
        Assert.Equal("elan-vital", "Élan  Vital!".Slugify());
        Assert.Equal("", ((string)null).Slugify());
        // A fixed 64-character lowercase hex digest of "abc".
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", "abc".Hash());
        var token = Utils.GenerateRandomToken();
        // 43 characters from the URL-safe base64 alphabet with no padding, the unpadded length for
        // 32 bytes.
        Assert.Matches("^[A-Za-z0-9_-]{43}$", token);
        Assert.NotEqual(token, Utils.GenerateRandomToken());
    }

    [Fact]
    public async Task FileManager_Base64()
    {
        Assert.True(FileManager.IsValidBase64("aGVsbG8="));
        Assert.False(FileManager.IsValidBase64("not base64!"));
        Assert.False(FileManager.IsValidBase64(""));

        // A data URI is split into MIME type, an extension taken from the MIME subtype, and the
        // payload after the comma.
        var uri = "data:image/png;base64,iVBORw0K".Serialize();
        Assert.Equal(("image/png", "png", "iVBORw0K"), (uri.MimeType, uri.Extension, uri.Base64));
        var plain = "iVBORw0K".Serialize();
        // Without a data: prefix the MIME type is null and the whole string is kept as Base64.
        Assert.Equal((null, "iVBORw0K"), (plain.MimeType, plain.Base64));

        var dir = Directory.CreateTempSubdirectory().FullName;
        await FileManager.Upload("aGVsbG8=", dir, "ok.txt");
        Assert.Equal("hello", await File.ReadAllTextAsync(Path.Combine(dir, "ok.txt")));
        // Bad input must throw FormatException and, as the next line checks, leave no file named
        // bad.txt behind.
        await Assert.ThrowsAsync<FormatException>(() => FileManager.Upload("not base64!", dir, "bad.txt"));
        Assert.False(File.Exists(Path.Combine(dir, "bad.txt")));
    }

    /// <summary>
    /// Only Format and ContentType vary between cases; the stream is empty. Headers must be set
    /// before ContentType because FormFile stores the content type in its header dictionary.
    /// </summary>
    private static FormFileRequest Part(Format format, string contentType)
        => new() { Format = format, File = new FormFile(Stream.Null, 0, 0, "file", "f") { Headers = new HeaderDictionary(), ContentType = contentType } };

    /// <summary>
    /// The first value only labels a case in test output, and the test ignores it; a null file list
    /// must give false, not an exception.
    /// </summary>
    public static TheoryData<string, List<string>, List<FormFileRequest>, bool> FormatCases => new()
    {
        { "formats match the files", ["Video", "Text"], [Part(Format.Video, "video/mp4"), Part(Format.Text, "application/pdf")], true },
        { "unknown format", ["Hologram"], [], false },
        { "a format without its file", ["Image"], [Part(Format.Video, "video/mp4")], false },
        { "a file of another MIME family", ["Audio"], [Part(Format.Audio, "image/png")], false },
        { "no files at all (exception)", ["Image"], null, false },
    };

    [Theory]
    [MemberData(nameof(FormatCases))]
    public void IsValidFormatsAndFiles(string _, List<string> formats, List<FormFileRequest> files, bool valid)
        => Assert.Equal(valid, Utils.IsValidFormatsAndFiles(formats, files));

    [Fact]
    public void ResourceHelper_OpenAndTranslate()
    {
        var resource = ResourceHelper.Open();
        // The resource set has ten entries, and "en" must give an equal set.
        Assert.Equal(10, resource.Count);
        Assert.Equal("Commentaire", "Comment".Translate(resource));
        Assert.Equal(resource, ResourceHelper.GetTranslation("en"));
        // An unknown key throws KeyNotFoundException rather than returning the key unchanged.
        Assert.Throws<KeyNotFoundException>(() => "Unknown".Translate(resource));
    }

    [Fact]
    public async Task FFmpegConfigurator_And_ConvertToHls()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        var input = Path.Combine(root, "in.mp4");
        // Needs ffmpeg on the path: writes a two-second 64x64 test pattern with sine audio as the
        // input file.
        var make = Process.Start("ffmpeg", $"-v error -f lavfi -i testsrc=duration=2:size=64x64:rate=10 -f lavfi -i sine=duration=2 -shortest \"{input}\"")!;
        await make.WaitForExitAsync();
        Assert.Equal(0, make.ExitCode);

        // started in the parent folder of Com.Brimedor: ffmpeg is taken from Com.Brimedor/FFmpeg
        var folder = Directory.CreateDirectory(Path.Combine(root, "Com.Brimedor", "FFmpeg")).FullName;
        var marker = Path.Combine(root, "used");
        await File.WriteAllTextAsync(Path.Combine(folder, "ffmpeg"), $"#!/bin/sh\ntouch \"{marker}\"\nexec /usr/bin/ffmpeg \"$@\"\n");
        // Mode rwxr-xr-x so the script can be run.
        File.SetUnixFileMode(Path.Combine(folder, "ffmpeg"), (UnixFileMode)0b111_101_101);
        Directory.CreateDirectory(Path.Combine(root, "hls"));
        var cwd = Directory.GetCurrentDirectory();
        string index;
        try
        {
            Directory.SetCurrentDirectory(root);
            FFmpegConfigurator.Configure();
            // The directory is restored straight after Configure, so the conversion finds the
            // wrapper only through the folder Configure picked, not through the working directory.
            Directory.SetCurrentDirectory(cwd);
            index = await FileManager.ConvertToHls(input, Path.Combine(root, "hls") + "/", "index.m3u8");
        }
        finally
        {
            Directory.SetCurrentDirectory(cwd);
            // Runs Configure again from the real working directory, so later tests in the
            // collection do not keep using the temp folder.
            FFmpegConfigurator.Configure();
        }
        Assert.True(File.Exists(marker));
        // An HLS playlist begins with the #EXTM3U tag, and the segments are written as .ts files
        // next to it.
        Assert.StartsWith("#EXTM3U", await File.ReadAllTextAsync(index));
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(root, "hls"), "*.ts"));

        // numbered segments 000.ts, 001.ts are assembled into one video
        var parts = Directory.CreateDirectory(Path.Combine(root, "parts")).FullName;
        // Cuts a two-second clip into one-second segments named by the %03d pattern (000.ts,
        // 001.ts), the input that AssembleVideoAsync joins.
        var cut = Process.Start("ffmpeg", $"-v error -f lavfi -i testsrc=duration=2:size=64x64:rate=10 -f segment -segment_time 1 \"{parts}/%03d.ts\"")!;
        await cut.WaitForExitAsync();
        Assert.True(File.Exists(Path.Combine(parts, "001.ts")));
        await FileManager.AssembleVideoAsync(parts, Path.Combine(root, "whole.mp4"));
        Assert.True(new FileInfo(Path.Combine(root, "whole.mp4")).Length > 0);

        // The .txt path does not even exist; an empty string is expected instead of a conversion
        // or an error.
        Assert.Equal("", await FileManager.ConvertToHls(Path.Combine(root, "notes.txt"), root + "/", "x.m3u8"));
        await File.WriteAllTextAsync(Path.Combine(root, "broken.mp4"), "no video here");
        // An .mp4 name with text contents does reach ffmpeg, and the failure comes back as Xabe's
        // ConversionException.
        await Assert.ThrowsAsync<Xabe.FFmpeg.ConversionException>(() => FileManager.ConvertToHls(Path.Combine(root, "broken.mp4"), root + "/", "b.m3u8"));
    }
}
