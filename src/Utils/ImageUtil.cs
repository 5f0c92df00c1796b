using Com.Brimedor.Config;

namespace Com.Brimedor.Utils
{
    public static class ImageUtil
    {
        /// <summary>
        /// Stores the image under _Constant.AnnotationStorage with a unique name and answers its path.
        /// </summary>
        public static string UploadImage(IFormFile file)
        {
            Directory.CreateDirectory(_Constant.AnnotationStorage);
            var path = $"{_Constant.AnnotationStorage}{Guid.NewGuid()}{Path.GetExtension(file.FileName)}";

            using var stream = new FileStream(path, FileMode.Create);
            file.CopyTo(stream);

            return path;
        }
    }
}
