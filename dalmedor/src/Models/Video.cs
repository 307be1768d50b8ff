/*
 * Holds a video's metadata for the media lists of training plans and plan entries: texts, origin,
 * code, video and thumbnail URLs, owner ids, a permissions byte and an optional date.
 */
using System;

namespace dalmedor.Models
{
    public class Video
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public int Origin { get; set; }
        public string Code { get; set; }
        public string VideoUrl { get; set; }
        public string ThumbUrl { get; set; }
        public int OrgID { get; set; }
        public int UserID { get; set; }
        public byte Permissions { get; set; }
        public DateTime? Date { get; set; }       
    }
}
