using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

/// <summary>
/// Draws the track of a .gpx or .kml file as a square picture for the editor's background.
/// The scale handed back is in pixels per metre, the unit EditMain.SetBGScale divides by.
/// A file that cannot be read or holds no points gives null; OnImageCallback then fails on
/// EncodeToPNG in its try and shows the invalid file dialog.
/// </summary>
public static class LocationImporter
{
	const int TEXTURE_SIZE = 1024;
	const int MARGIN = 32;
	const int LINE_HALF_WIDTH = 2;
	const double EARTH_RADIUS = 6378137.0;
	static readonly Color LINE_COLOR = new Color(0.1f, 0.1f, 0.1f, 1.0f);

	public static Texture2D ImportGPX(string path, ref double scale)
	{
		return Draw(Read(path, false), ref scale);
	}

	public static Texture2D ImportKML(string path, ref double scale)
	{
		return Draw(Read(path, true), ref scale);
	}

	// Each line is a list of { lat, lon }: one per KML coordinates element, or one per parent
	// element (trkseg, rte, gpx) of the first GPX point kind found.
	static List<List<double[]>> Read(string path, bool isKML)
	{
		List<List<double[]>> lines = new List<List<double[]>>();
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			if (isKML)
			{
				foreach (XmlNode node in doc.GetElementsByTagName("coordinates", "*"))
				{
					List<double[]> line = new List<double[]>();
					foreach (string tuple in node.InnerText.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
					{
						string[] v = tuple.Split(',');
						line.Add(new double[] { double.Parse(v[1], CultureInfo.InvariantCulture), double.Parse(v[0], CultureInfo.InvariantCulture) });
					}
					lines.Add(line);
				}
				return lines;
			}
			string[] tags = { "trkpt", "rtept", "wpt" };
			for (int i = 0; i < tags.Length && lines.Count == 0; i++)
			{
				XmlNode parent = null;
				foreach (XmlElement e in doc.GetElementsByTagName(tags[i], "*"))
				{
					if (e.ParentNode != parent)
					{
						lines.Add(new List<double[]>());
						parent = e.ParentNode;
					}
					lines[lines.Count - 1].Add(new double[] { double.Parse(e.GetAttribute("lat"), CultureInfo.InvariantCulture), double.Parse(e.GetAttribute("lon"), CultureInfo.InvariantCulture) });
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log("## LocationImporter error " + e.Message);
			return null;
		}
		return lines;
	}

	// Projects the points to metres around their mean latitude, fits the larger side into the
	// texture less the margins, centres the track and draws each line dark on a clear ground.
	static Texture2D Draw(List<List<double[]>> lines, ref double scale)
	{
		if (lines == null || !lines.SelectMany(l => l).Any())
		{
			return null;
		}
		double ky = EARTH_RADIUS * Math.PI / 180.0;
		double kx = ky * Math.Cos(lines.SelectMany(l => l).Average(p => p[0]) * Math.PI / 180.0);
		double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
		foreach (double[] p in lines.SelectMany(l => l))
		{
			p[0] *= ky;
			p[1] *= kx;
			minX = Math.Min(minX, p[1]);
			maxX = Math.Max(maxX, p[1]);
			minY = Math.Min(minY, p[0]);
			maxY = Math.Max(maxY, p[0]);
		}
		// A track under a metre across is drawn as if it were one metre.
		scale = (TEXTURE_SIZE - MARGIN * 2) / Math.Max(Math.Max(maxX - minX, maxY - minY), 1.0);
		double offsetX = (TEXTURE_SIZE - (maxX - minX) * scale) / 2.0 - minX * scale;
		double offsetY = (TEXTURE_SIZE - (maxY - minY) * scale) / 2.0 - minY * scale;

		Texture2D texture = new Texture2D(TEXTURE_SIZE, TEXTURE_SIZE, TextureFormat.RGBA32, false);
		texture.SetPixels(Enumerable.Repeat(new Color(1.0f, 1.0f, 1.0f, 0.0f), TEXTURE_SIZE * TEXTURE_SIZE).ToArray());
		foreach (List<double[]> line in lines)
		{
			for (int i = 0; i < line.Count; i++)
			{
				double[] from = line[Math.Max(i - 1, 0)], to = line[i];
				double x0 = from[1] * scale + offsetX, y0 = from[0] * scale + offsetY;
				double x1 = to[1] * scale + offsetX, y1 = to[0] * scale + offsetY;
				int steps = (int)Math.Ceiling(Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0)));
				for (int s = 0; s <= steps; s++)
				{
					double t = (steps == 0) ? 0.0 : (double)s / steps;
					int cx = (int)Math.Round(x0 + (x1 - x0) * t), cy = (int)Math.Round(y0 + (y1 - y0) * t);
					for (int dy = -LINE_HALF_WIDTH; dy <= LINE_HALF_WIDTH; dy++)
					{
						for (int dx = -LINE_HALF_WIDTH; dx <= LINE_HALF_WIDTH; dx++)
						{
							texture.SetPixel(cx + dx, cy + dy, LINE_COLOR);
						}
					}
				}
			}
		}
		texture.Apply();
		return texture;
	}
}
