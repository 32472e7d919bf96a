/*
 * Keeps one JSON snapshot per type argument T in a static string, so each Serialize replaces the
 * previous snapshot for that T. Before serializing, clips and playlist items inside each model,
 * bare or wrapped in a SerializedClipItemHolder, save their keyframe state; after deserializing,
 * items inside holders restore it and invalidate their keyframe icons. Both directions preserve
 * references, so shared or cyclic objects round-trip as $id/$ref links.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Modules2.Replay.WPF.UndoRedo
{
	public static class UndoState<T>
	{
		private static string _serializedData;

		public static void Serialize(List<T> listToClone)
		{
			// A null list leaves the previous snapshot in place.
			if (listToClone == null)
			{
				return;
			}
			try
			{
				listToClone.ForEach(delegate(T x)
				{
					object model = x is SerializedClipItemHolder serializedClipItemHolder ? serializedClipItemHolder.ModelObject : x;
					if (model is ClipsModel clipsModel)
					{
						clipsModel.ForEach(delegate(Clip y)
						{
							y.SaveKeyframeState();
						});
					}
					else if (model is PlaylistModel playlistModel)
					{
						playlistModel.ForEach(delegate(PlayListItem y)
						{
							y.SaveKeyframeState();
						});
					}
				});
				JsonSerializerOptions options = new JsonSerializerOptions
				{
					ReferenceHandler = ReferenceHandler.Preserve,
					WriteIndented = true
				};
				_serializedData = JsonSerializer.Serialize(listToClone, options);
			}
			catch (JsonException ex)
			{
				// On a JsonException the previous snapshot is kept and the error details go to the
				// console; other exception types propagate.
				Console.WriteLine("Serialization failed: " + ex.Message);
				Console.WriteLine("Path: " + ex.Path);
				Console.WriteLine($"LineNumber: {ex.LineNumber}");
				Console.WriteLine($"BytePositionInLine: {ex.BytePositionInLine}");
			}
		}

		public static List<T> Deserialize()
		{
			List<T> list = null;
			try
			{
				JsonSerializerOptions options = new JsonSerializerOptions
				{
					ReferenceHandler = ReferenceHandler.Preserve,
					WriteIndented = true
				};
				list = JsonSerializer.Deserialize<List<T>>(_serializedData, options);
				// Keyframe state is restored only for models wrapped in a holder; bare models come
				// back as deserialized.
				list?.ForEach(delegate(T x)
				{
					if (x is SerializedClipItemHolder serializedClipItemHolder)
					{
						if (serializedClipItemHolder.ModelObject is ClipsModel clipsModel)
						{
							clipsModel.ForEach(delegate(Clip y)
							{
								y.RestoreKeyframeState();
								y.InvalidateKfIconState();
							});
						}
						else if (serializedClipItemHolder.ModelObject is PlaylistModel playlistModel)
						{
							playlistModel.ForEach(delegate(PlayListItem y)
							{
								y.RestoreKeyframeState();
								y.InvalidateKfIconState();
							});
						}
					}
				});
			}
			catch (JsonException ex)
			{
				Console.WriteLine("Serialization failed: " + ex.Message);
			}
			// Null when a JsonException occurred or the snapshot is the JSON literal null.
			return list;
		}
	}
}
