/*
 * Keeps icon package infos in ImgResInfos.json, with files under the images folder. They are found
 * by id through GetImgResInfo.
 */
namespace ResourceManager
{
    public class ImageResInfoManager : ResInfoManagerBase<ImageResInfo>
    {
        public ImageResInfoManager() : base("ImgResInfos.json", "images")
        {
        }

        public static ImageResInfoManager RetrieveLocalImgResInfos(string[] prepack)
        {
            ImageResInfoManager manager = new ImageResInfoManager();
            manager.LoadLocal(prepack);
            return manager;
        }

        public ImageResInfo GetImgResInfo(string id)
        {
            return GetInfo(id);
        }
    }
}
