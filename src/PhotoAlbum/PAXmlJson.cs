/*
 * Writes photo albums and their images: creating an album, setting its cover and its access flag,
 * and adding an image row whose new id is answered.
 */
using System;
using Common;

namespace PhotoAlbum
{
    public class PAXmlJson : DataAccess
    {
        // A second album of one name in an event is refused.
        public string StorePhotoAlbum(string vAlbumName, int vOccId, int vEventId, int vUserId)
        {
            return Try(() =>
            {
                // With ON CONFLICT DO NOTHING, a clash returns no row, so Scalar gives null and
                // the refusal is answered instead of an id.
                object albumId = Scalar("INSERT INTO PhotoAlbum (AlbumName, OccId, WeddingInfoId, CreatedBy) VALUES (@p0, @p1, @p2, @p3) ON CONFLICT DO NOTHING RETURNING AlbumId", vAlbumName, vOccId, vEventId, vUserId);
                return albumId == null ? Refuse("An album of that name is in the event") : Answer(Convert.ToString(albumId));
            });
        }

        public bool StoreAlbumCoverImageNew(int vAlbumId, string vImage, int vUserId)
        {
            // Answers true only when an album row was changed; a failure and a missing album both
            // give false.
            return Try(() => Execute("UPDATE PhotoAlbum SET CoverImage = @p1, UpdatedBy = @p2 WHERE AlbumId = @p0", vAlbumId, vImage, vUserId) > 0, false);
        }

        public string StoreAlbumAccessAll(int vAlbumId, int vEventId, int vUserId, int vAccessFlag)
        {
            // The success message is the album id itself, e.g. "12", matching the data that
            // StorePhotoAlbum answers.
            return Try(() => Update(Convert.ToString(vAlbumId), "No such album in the event", "UPDATE PhotoAlbum SET AccessFlag = @p2, UpdatedBy = @p3 WHERE AlbumId = @p0 AND WeddingInfoId = @p1", vAlbumId, vEventId, vAccessFlag, vUserId));
        }

        public string StoreAlbumImage(int vAlbumId, string vImageName, int vUserId)
        {
            return Try(() => NewId("INSERT INTO AlbumImage (AlbumId, ImageName, CreatedBy) VALUES (@p0, @p1, @p2) RETURNING ImageId", vAlbumId, vImageName, vUserId));
        }
    }
}
