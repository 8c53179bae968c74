/*
 * Searches the FilmAffinity Spanish site for film metadata. It downloads pages with WebClient and
 * cuts values out of the HTML with string-between helpers. Search sends a title query and reads
 * the page title to decide the page type. A result list yields one entry per result block, with
 * URL, poster, title and year. Any other page is read as a single film page and yields one entry.
 * GetFilmInfo downloads a film page and hands it to GetFilmInfoFromHtml, which extracts the
 * detailed fields. Exceptions from downloads are caught, so a failed request gives an empty array,
 * a null result or null poster bytes.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Web;

namespace Talvenex.MediaCatalogerLib.MetaInfo.Provider
{
    public class FilmAffinityVideoMetaInfoProvider : IVideoMetaInfoProvider
    {
        private const String ProviderBaseAddress = "http://www.filmaffinity.com";

        #region IVideoMetaInfoProvider Members

        public VideoMetaInfoProviderEnum VideoMetaInfoProvider
        {
            get
            {
                return VideoMetaInfoProviderEnum.FilmAffinity;
            }
        }

        public BasicVideoMetaInfo[] Search(String title)
        {
            List<BasicVideoMetaInfo> metaInfos = new List<BasicVideoMetaInfo>();

            WebClient wClient = new WebClient();
            // Starts empty so that a failed download leaves it empty, and Search then returns an
            // empty array.
            String data = String.Empty;
            try
            {
                wClient.BaseAddress = ProviderBaseAddress;
                // The relative search path is resolved against BaseAddress, and the title is
                // URL-encoded before it is appended.
                data = wClient.DownloadString("/es/search.php?stype=title&stext=" + title.EncodeANSIUrl());
                data = data.RemoveNewLines(true);
            }
            catch { }

            if (!String.IsNullOrEmpty(data))
            {
                String pageTitle = data.FindFirstBetween("<title>", "</title>").DecodeHtml();
                // A title starting with the search caption means a list of results; any other page
                // is handled as one film's page.
                if (pageTitle.StartsWith(@"Búsqueda de """))
                {
                    // search result
                    String[] items = data.FindBetween("<div style=\"margin: 5px 0; padding: 5px 3px; background-color:#f0f0f0; width:", "</td></tr></table></div>");
                    foreach (String _data in items)
                    {
                        // Result links are site-relative, so the base address is prefixed to make
                        // the entry's URL absolute.
                        String url = wClient.BaseAddress + _data.FindFirstBetween("<a href=\"", "\">");
                        BasicVideoMetaInfo info = new BasicVideoMetaInfo(VideoMetaInfoProvider, url);
                        String posterUrl = _data.FindFirstBetween("<img src=\"", "\"");
                        info.PosterData = DownloadData(posterUrl);
                        // Takes the link markup after the film path, then the anchor text. For
                        // example, `<b><a href="/es/film123.html">Alien</a></b>` gives the
                        // fragment `123.html">Alien<` and then "Alien".
                        info.Title = _data.FindFirstBetween("<b><a href=\"/es/film", "/a></b>").FindFirstBetween(">", "<");
                        // A result without a readable year is left out; the other results are kept.
                        int year;
                        if (!Int32.TryParse(_data.FindFirstBetween("</b>  (", ")  "), out year))
                            continue;
                        info.Year = year;
                        metaInfos.Add(info);
                    }
                }
                else
                {
                    // Any failure here, including a year that Convert.ToInt32 can't parse, leaves
                    // the list empty.
                    try
                    {
                        // full info
                        String _posterUrl = data.FindFirstBetween("<img src=\"http://pics.filmaffinity.com/", "-full.jpg\"");
                        // Only the path between the host and "-full.jpg" is captured, so the full
                        // poster URL is rebuilt around it.
                        _posterUrl = String.Format("http://pics.filmaffinity.com/{0}-full.jpg", _posterUrl);
                        // The film id is the text between the first two hyphens of the poster URL.
                        // A captured path "alien-123456" gives ".../alien-123456-full.jpg", id
                        // "123456" and ".../es/film123456.html".
                        String _url = String.Format("http://www.filmaffinity.com/es/film{0}.html", _posterUrl.FindFirstBetween("-", "-"));
                        BasicVideoMetaInfo info = new BasicVideoMetaInfo(VideoMetaInfoProvider, _url);
                        info.PosterData = DownloadData(_posterUrl);
                        // The title is the text before " (" and the year sits in the last
                        // parentheses, so "Alien (1979)" gives "Alien" and 1979.
                        info.Title = pageTitle.FindFirstBetween("", " (").Trim();
                        info.Year = Convert.ToInt32(pageTitle.FindLastBetween("(", ")"));
                        metaInfos.Add(info);
                    }
                    catch { }
                }
            }

            return metaInfos.ToArray();
        }

        /// <summary>
        /// Any exception, whether from the download or from parsing (such as an unreadable year),
        /// makes this return null.
        /// </summary>
        public FullVideoMetaInfo GetFilmInfo(String url)
        {
            try
            {
                WebClient wClient = new WebClient();
                String data = wClient.DownloadString(url);
                data = data.RemoveNewLines(true);

                return GetFilmInfoFromHtml(data);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// The result's URL is rebuilt from the movie_id link in the page, not taken from the
        /// requested URL. Rating and duration go through Safe conversions, while the year uses
        /// Convert.ToInt32, which throws on bad input.
        /// </summary>
        private FullVideoMetaInfo GetFilmInfoFromHtml(String html)
        {
            // extract movie id
            String filmAffinityId = html.FindFirstBetween("?movie_id=", "\">");
            String posterUrl = html.FindFirstBetween(" href=\"http://pics.filmaffinity.com/", "-large.jpg\"");
            posterUrl = String.Format("http://pics.filmaffinity.com/{0}-large.jpg", posterUrl);
            String url = String.Format("http://www.filmaffinity.com/es/film{0}.html", filmAffinityId);

            FullVideoMetaInfo info = new FullVideoMetaInfo(VideoMetaInfoProvider, url);

            String _title = html.FindFirstBetween("<title>", "</title>").DecodeHtml();
            info.Title = _title.FindFirstBetween("", " (").Trim();
            info.Year = Convert.ToInt32(_title.FindLastBetween("(", ")"));
            info.PosterData = DownloadData(posterUrl);

            // Rating
            info.Rating = html.FindFirstBetween("<div style=\"margin: 4px 0; color:#990000; font-size:22px; font-weight: bold;\">", "</div>").SafeConvertToSingle();

            // Director
            info.Director = html.FindFirstBetween("<th>DIRECTOR</th>", "</tr>");
            // Keeps only the text of the first link in the director row.
            info.Director = info.Director.FindFirstBetween("\">", "</" ).Trim();


            // Reparto
            String casting = html.FindFirstBetween("<th>REPARTO</th>", "</tr>");
            // Collects the text of every link in the cast row, one entry per actor.
            info.Actors = casting.FindBetweenTrim("\">", "</a");

            // Duración
            String duration = html.FindFirstBetween("<th>DURACI&Oacute;N</th>", "</td>");
            // Reads the number between the closing div and " min", so "</div>117 min" gives 117.
            info.DurationMinutes = duration.FindFirstBetween("</div>", " min").Trim().SafeConvertToInt32();

            // Géneros
            String genres = html.FindFirstBetween("<th>G&Eacute;NERO</th>", "</tr>");
            info.Genres = genres.FindBetweenTrim("\">", "</a");

            // Sinopsis
            info.Synopsis = html.FindFirstBetween("<th>SINOPSIS</th>", "</tr>");
            info.Synopsis = info.Synopsis.FindFirstBetween("<td>", "</td>").Trim().DecodeHtml().Replace("<br />", Environment.NewLine);

            return info;
        }

        /// <summary>
        /// Returns null instead of throwing, so a missing poster doesn't abort building the entry.
        /// </summary>
        private static Byte[] DownloadData(String url)
        {
            try
            {
                WebClient wClient = new WebClient();
                return wClient.DownloadData(url);
            }
            catch { }
            return null;
        }

        #endregion
    }
}
