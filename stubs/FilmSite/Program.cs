// Stand-in for the film information web site that FilmAffinityVideoMetaInfoProvider reads (its
// search and film pages, and the poster images they name), which these machines can't reach.
// A small HTTP server on 127.0.0.1: the programs reach it as their web proxy (http_proxy), so
// requests arrive with the site's absolute addresses. It renders its pages from a data file of
// films (films.txt: id, title, year, director, actors, genres, minutes, rating, synopsis) in the
// markup the provider parses; posters are blank placeholder images.
//   mono FilmSite.exe [port] [films file]     (port 8089 and films.txt beside the program by default)
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace FilmSite
{
    class Film
    {
        public string Id, Title, Year, Director, Minutes, Rating, Synopsis;
        public string[] Actors, Genres;

        /// <summary>
        /// The poster's file name: the title without dashes or spaces, then the id.
        /// </summary>
        public string Poster { get { return Regex.Replace(Title, "[^A-Za-z0-9]", "_") + "-" + Id; } }
    }

    class Program
    {
        static List<Film> films;
        static byte[] poster;

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "films.txt");
            films = File.ReadAllLines(data, Encoding.UTF8).Skip(1).Where(x => x.Trim().Length > 0).Select(Read).ToList();
            using (var image = new Bitmap(100, 144))
            using (var stream = new MemoryStream())
            {
                using (Graphics graphics = Graphics.FromImage(image))
                    graphics.Clear(Color.White);
                image.Save(stream, ImageFormat.Png);
                poster = stream.ToArray();
            }

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Film site stand-in on 127.0.0.1:{0}, {1} films", port, films.Count);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static Film Read(string line)
        {
            string[] f = line.Split('\t');
            Func<string, string[]> list = s => s.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
            return new Film { Id = f[0], Title = f[1], Year = f[2], Director = f[3], Actors = list(f[4]), Genres = list(f[5]), Minutes = f[6], Rating = f[7], Synopsis = f[8] };
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                string target = request.Length > 1 ? request[1] : "/";
                Uri uri = new Uri(new Uri("http://www.filmaffinity.com/"), target);
                string path = Regex.Replace(uri.AbsolutePath, "/+", "/");
                Console.WriteLine("{0} {1}", request[0], uri);

                string status = "200 OK", type = "text/html; charset=utf-8";
                byte[] body;
                Match film = Regex.Match(path, @"^/es/film(\d+)\.html$");
                // Every .jpg path gets the same blank image, whichever film it names, unlike the
                // real site, whose posters differ per film.
                if (path.EndsWith(".jpg"))
                {
                    type = "image/png";
                    body = poster;
                }
                else if (path == "/es/search.php")
                {
                    // Only stext is read and only titles are matched; stype is ignored, so
                    // director, cast and genre links search titles, unlike the real site, which
                    // searches by that kind.
                    string text = HttpUtility.ParseQueryString(uri.Query, Encoding.UTF8)["stext"] ?? string.Empty;
                    body = Encoding.UTF8.GetBytes(Search(text.Trim()));
                }
                else if (film.Success && films.Any(x => x.Id == film.Groups[1].Value))
                {
                    body = Encoding.UTF8.GetBytes(Page(films.First(x => x.Id == film.Groups[1].Value)));
                }
                else
                {
                    status = "404 Not Found";
                    body = Encoding.UTF8.GetBytes("<html><head><title>Not found</title></head></html>");
                }
                byte[] head = Encoding.ASCII.GetBytes(string.Format("HTTP/1.0 {0}\r\nContent-Type: {1}\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n", status, type, body.Length));
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        /// <summary>
        /// The films whose title holds the text, ignoring case: one film gives its own page, as the
        /// site does; otherwise a results page lists them.
        /// </summary>
        static string Search(string text)
        {
            var found = films.Where(x => x.Title.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            if (found.Count == 1)
                return Page(found[0]);
            var html = new StringBuilder();
            html.AppendFormat("<html><head><title>B&uacute;squeda de &quot;{0}&quot;</title></head><body>\n", HttpUtility.HtmlEncode(text));
            foreach (Film film in found)
            {
                html.AppendFormat("<div style=\"margin: 5px 0; padding: 5px 3px; background-color:#f0f0f0; width:640px\"><table><tr>"
                    + "<td><a href=\"/es/film{0}.html\"><img src=\"http://pics.filmaffinity.com/{1}-small.jpg\" /></a></td>"
                    + "<td><b><a href=\"/es/film{0}.html\">{2}</a></b>  ({3})  <br />{4}</td></tr></table></div>\n",
                    film.Id, film.Poster, film.Title, film.Year, film.Director);
            }
            return html.Append("</body></html>\n").ToString();
        }

        static string Page(Film film)
        {
            Func<string, string, string> link = (kind, name) =>
                string.Format("<a href=\"/es/search.php?stype={0}&amp;stext={1}\">{2}</a>", kind, HttpUtility.UrlEncode(name), name);
            var html = new StringBuilder();
            html.AppendFormat("<html><head><title>{0} ({1})</title></head><body>\n", film.Title, film.Year);
            html.AppendFormat("<a href=\"/es/movieposters.php?movie_id={0}\">Carteles</a>\n", film.Id);
            html.AppendFormat("<a href=\"http://pics.filmaffinity.com/{0}-large.jpg\"><img src=\"http://pics.filmaffinity.com/{0}-full.jpg\" /></a>\n", film.Poster);
            html.AppendFormat("<div style=\"margin: 4px 0; color:#990000; font-size:22px; font-weight: bold;\">{0}</div>\n", film.Rating);
            html.Append("<table>\n");
            html.AppendFormat("<tr><th>DIRECTOR</th><td>{0}</td></tr>\n", link("director", film.Director));
            html.AppendFormat("<tr><th>REPARTO</th><td>{0}</td></tr>\n", string.Join(", ", film.Actors.Select(x => link("cast", x))));
            html.AppendFormat("<tr><th>DURACI&Oacute;N</th><td><div></div>{0} min.</td></tr>\n", film.Minutes);
            html.AppendFormat("<tr><th>G&Eacute;NERO</th><td>{0}</td></tr>\n", string.Join(" | ", film.Genres.Select(x => link("genre", x))));
            html.AppendFormat("<tr><th>SINOPSIS</th><td>{0}</td></tr>\n", HttpUtility.HtmlEncode(film.Synopsis));
            return html.Append("</table></body></html>\n").ToString();
        }
    }
}
