/*
 * Image formats used in protobuf messages. OriginalName keeps each member's wire name, and Jpeg,
 * as 0, is the unset default.
 */
using pbr = global::Google.Protobuf.Reflection;

namespace Solveren.Rpc;

public enum ImageFormat {
  [pbr::OriginalName("IMAGE_FORMAT_JPEG")] Jpeg = 0,
  [pbr::OriginalName("IMAGE_FORMAT_PNG")] Png = 1,
  [pbr::OriginalName("IMAGE_FORMAT_BMP")] Bmp = 2,
  [pbr::OriginalName("IMAGE_FORMAT_TIFF")] Tiff = 3,
  [pbr::OriginalName("IMAGE_FORMAT_WEBP")] Webp = 4,
}
