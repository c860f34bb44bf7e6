using System.Diagnostics;
using System.Text;

/// <summary>A folder of its own for one test, holding book.rtf, in which the built programs are started.</summary>
public sealed class Workspace : IDisposable
{
    // Two pages, each starting with a heading.
    const string Book = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Times New Roman;}}{\stylesheet{\s0 Normal;}{\s1\outlinelevel0 heading 1;}}
\pard\s1\outlinelevel0 Chapter One\par\pard\s0 First page text.\par\page
\pard\s1\outlinelevel0 Chapter Two\par\pard\s0 Second page text.\par}";

    public string Dir { get; } = Directory.CreateTempSubdirectory("converter-test").FullName;

    public Workspace() => File.WriteAllText(Path("book.rtf"), Book);

    public string Path(string name) => System.IO.Path.Combine(Dir, name);

    /// <summary>The file's bytes as text, one character a byte.</summary>
    public string Read(string name) => Encoding.Latin1.GetString(File.ReadAllBytes(Path(name)));

    /// <summary>Starts a built program (ScrivenerFileConverter or ScrivenerRtfConverter) in the folder.</summary>
    public (int Exit, string Output) Start(string program, params string[] args) =>
        Run("dotnet", [System.IO.Path.Combine(AppContext.BaseDirectory, program + ".dll"), .. args]);

    /// <summary>Asserts that a started program reported success.</summary>
    public static void AssertConverted((int Exit, string Output) run)
    {
        Assert.Contains("Successfully converted", run.Output);
        Assert.Equal(0, run.Exit);
    }

    public (int Exit, string Output) Run(string program, params string[] args)
    {
        var info = new ProcessStartInfo(program) { WorkingDirectory = Dir, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var arg in args)
            info.ArgumentList.Add(arg);
        using var process = Process.Start(info);
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd() + error.Result;
        process.WaitForExit();
        return (process.ExitCode, output);
    }

    public void Dispose() => Directory.Delete(Dir, true);
}
