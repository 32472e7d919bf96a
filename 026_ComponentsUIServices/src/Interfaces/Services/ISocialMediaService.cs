/*
 * Adds a media file to the plugins chosen by Guid, with an optional title, comment and in and out
 * points, and lists the available plugins.
 */
using System;
using System.Collections.Generic;

#nullable enable
namespace Components.UI.Services.Interfaces.Services
{
    public interface ISocialMediaService<TImage>
    {
        /// <summary>
        /// The overloads differ only in which optional values are passed; each one takes the plugin
        /// ids last, as params.
        /// </summary>
        void AddMedia(string filePath, params Guid[] pluginIds);
        void AddMedia(string filePath, double? inPoint, double? outPoint, params Guid[] pluginIds);
        void AddMedia(string filePath, string? title, params Guid[] pluginIds);
        void AddMedia(string filePath, string? title, double? inPoint, double? outPoint, params Guid[] pluginIds);
        void AddMedia(string filePath, string? title, string? comment, params Guid[] pluginIds);
        void AddMedia(string filePath, string? title, string? comment, double? inPoint, double? outPoint, params Guid[] pluginIds);

        IEnumerable<Entities.ISocialMediaPlugin<TImage>> Plugins { get; }
    }
}
#nullable disable
