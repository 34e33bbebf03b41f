// Stand-in for the Perforce command-line client p4.exe and its server, for the viewer's source
// view (source_view.cs). It answers the two commands the viewer runs:
//   p4 -ztag fstat "//depot/path"                              (P4PORT, P4USER, P4CLIENT from the environment)
//   p4 -p "PORT" -u "USER" print -q -o "localfile" "//depot/path#rev"
// The server is a folder: P4PORT (environment or -p) is its path, it holds one folder per depot,
// and each revision of a depot file is a file named by its file spec without the leading "//",
// so //depot/main/src/server.cpp#3 is PORT/depot/main/src/server.cpp#3. The head revision is the
// highest one present. P4CLIENT (environment or -c) is the path of the client workspace folder,
// mapping //depot/x to CLIENT/depot/x; the revision the workspace has is the newest one whose
// content equals the workspace file. The user is not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PELMEDEX.Stubs
{
    static class P4
    {
        static readonly Regex fileSpecRegex = new Regex(@"^//([^/#]+)/([^#]+)(?:#(\d+|head))?$", RegexOptions.IgnoreCase);

        static int Main(string[] args)
        {
            string port = Environment.GetEnvironmentVariable("P4PORT");
            string client = Environment.GetEnvironmentVariable("P4CLIENT");
            int i = 0;
            for (; i < args.Length && args[i].StartsWith("-"); i++)
            {
                if (args[i] == "-p" && i + 1 < args.Length)
                    port = args[++i];
                else if (args[i] == "-c" && i + 1 < args.Length)
                    client = args[++i];
                else if (args[i] == "-u" && i + 1 < args.Length)
                    ++i;
                else if (args[i] != "-ztag")   // fstat output is always tagged
                    return Fail("Invalid option: " + args[i]);
            }
            if (string.IsNullOrEmpty(port) || !Directory.Exists(port))
                return Fail("Perforce client error:\n\tConnect to server failed; check $P4PORT.\n\tNo depot folder '" + port + "'.");
            if (i >= args.Length)
                return Fail("Usage: p4 [-p port] [-u user] [-c client] [-ztag] fstat|print args...");

            string command = args[i++];
            if (command == "fstat")
                return Fstat(port, client, args, i);
            if (command == "print")
                return Print(port, args, i);
            return Fail(string.Format("Unknown command '{0}'.  Try 'p4 help' for info.", command));
        }

        // One block of tagged fields per file: depotFile, clientFile and isMapped (with a
        // workspace), headRev, and haveRev when the workspace file matches a revision.
        static int Fstat(string port, string client, string[] args, int i)
        {
            if (i >= args.Length)
                return Fail("Missing/wrong number of arguments.");
            int rc = 0;
            for (; i < args.Length; i++)
            {
                string depotFile, archive;
                List<int> revisions = Revisions(port, args[i], out depotFile, out archive);
                if (revisions.Count == 0)
                {
                    rc = Fail(args[i] + " - no such file(s).");
                    continue;
                }
                Console.WriteLine("... depotFile " + depotFile);
                string clientFile = null;
                if (!string.IsNullOrEmpty(client))
                {
                    clientFile = Path.Combine(client, depotFile.Substring(2).Replace('/', Path.DirectorySeparatorChar));
                    Console.WriteLine("... clientFile " + clientFile);
                    Console.WriteLine("... isMapped");
                }
                Console.WriteLine("... headRev " + revisions.Max());
                if (clientFile != null && File.Exists(clientFile))
                {
                    byte[] have = File.ReadAllBytes(clientFile);
                    foreach (int rev in revisions.OrderByDescending(r => r))
                    {
                        if (File.ReadAllBytes(archive + "#" + rev).SequenceEqual(have))
                        {
                            Console.WriteLine("... haveRev " + rev);
                            break;
                        }
                    }
                }
                Console.WriteLine();
            }
            return rc;
        }

        // -q leaves out the header line; -o writes the content to a local file instead of stdout.
        static int Print(string port, string[] args, int i)
        {
            bool quiet = false;
            string outFile = null;
            for (; i < args.Length && args[i].StartsWith("-"); i++)
            {
                if (args[i] == "-q")
                    quiet = true;
                else if (args[i] == "-o" && i + 1 < args.Length)
                    outFile = args[++i];
                else
                    return Fail("Invalid option: " + args[i]);
            }
            if (i >= args.Length)
                return Fail("Missing/wrong number of arguments.");
            int rc = 0;
            for (; i < args.Length; i++)
            {
                string depotFile, archive;
                List<int> revisions = Revisions(port, args[i], out depotFile, out archive);
                if (revisions.Count == 0)
                {
                    rc = Fail(args[i] + " - no such file(s).");
                    continue;
                }
                string rev = fileSpecRegex.Match(args[i]).Groups[3].Value;
                int revision = (rev == string.Empty || rev.ToLowerInvariant() == "head") ? revisions.Max() : Convert.ToInt32(rev);
                if (!revisions.Contains(revision))
                {
                    rc = Fail(args[i] + " - no file(s) at that revision.");
                    continue;
                }
                if (!quiet)
                    Console.WriteLine(depotFile + "#" + revision);
                if (outFile != null)
                {
                    // As p4 does, the local file's folders are made when missing.
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(outFile)));
                    File.Copy(archive + "#" + revision, outFile, true);
                }
                else
                {
                    using (Stream stdout = Console.OpenStandardOutput())
                    {
                        byte[] content = File.ReadAllBytes(archive + "#" + revision);
                        stdout.Write(content, 0, content.Length);
                    }
                }
            }
            return rc;
        }

        // The revisions present for a file spec, its depot path without revision, and the path
        // of its revision files without the "#rev" suffix. None for a spec that is not a depot path.
        static List<int> Revisions(string port, string fileSpec, out string depotFile, out string archive)
        {
            List<int> revisions = new List<int>();
            depotFile = archive = null;
            Match match = fileSpecRegex.Match(fileSpec);
            if (!match.Success)
                return revisions;
            depotFile = "//" + match.Groups[1].Value + "/" + match.Groups[2].Value;
            archive = Path.Combine(port, depotFile.Substring(2).Replace('/', Path.DirectorySeparatorChar));
            string folder = Path.GetDirectoryName(archive);
            if (!Directory.Exists(folder))
                return revisions;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(archive) + "#*"))
            {
                int rev;
                if (int.TryParse(file.Substring(archive.Length + 1), out rev))
                    revisions.Add(rev);
            }
            return revisions;
        }

        static int Fail(string message)
        {
            Console.Error.WriteLine(message);
            return 1;
        }
    }
}
