/*
 * Stores, changes and deletes rows of the VendorImage table, each keyed by the vendor id and, for
 * a change or a delete, also by the image id. Every statement runs through the inherited Execute
 * or Update helpers and is wrapped in Try.
 */
using System;
using Common;

namespace Vendor
{
    public class VendorJson : DataAccess
    {
        public bool StoreVendorImage(int vVendorId, string vImage, int vIsDefault)
        {
            return Try(() => Execute("INSERT INTO VendorImage (VendorId, ImageName, IsDefault) VALUES (@p0, @p1, @p2)", vVendorId, vImage, vIsDefault) > 0, false);
        }

        public bool UpdateVendorImage(int vVendorId, int vImageId, string vImage, int vIsDefault)
        {
            return Try(() =>
            {
                // An update that matches no row throws with the image id in the message, so a
                // wrong vendor and image pair never reaches the return of true.
                if (Execute("UPDATE VendorImage SET ImageName = @p2, IsDefault = @p3 WHERE VendorId = @p0 AND ImageId = @p1", vVendorId, vImageId, vImage, vIsDefault) == 0)
                    throw new Exception("No such vendor image: " + vImageId);
                return true;
            }, false);
        }

        public string DeleteVendorImage(int vVendorId, int vImageId)
        {
            return Try(() => Update(Convert.ToString(vImageId), "No such vendor image: " + vImageId, "DELETE FROM VendorImage WHERE VendorId = @p0 AND ImageId = @p1", vVendorId, vImageId));
        }
    }
}
