/*
 * Builds an in-memory list of images at construction, then exposes one of them at a time as the
 * current product picture. Each first-level subfolder of an Images folder under the application
 * base directory counts as a category, and only files with a recognised image extension are kept.
 * Callers step through the list with MoveNextImage. It copies the path, bytes and format of the
 * entry at the cursor into the ProductPicture fields and records whether that entry's category
 * differs from the previous one. CurrentCategory then gives the category name only on the first
 * image of each run, and a marker string on the rest.
 */
using System;
using SharpLightReporting;
using System.IO;
using System.Collections.Generic;
namespace SharpLightReportingSamples
{
    public class CatalogData : IReportModel
    {

        //Catalog picture
        private byte[] _ProductPictureData;
        private string _ProductPictureFile;
        private string _ProductPictureFormat;

        /// <summary>
        /// Starting empty means the first image's category always counts as changed, because a
        /// folder name cannot be empty.
        /// </summary>
        private string _CurrentCategory="";

        /// <summary>
        /// Set by MoveNextImage and read by CurrentCategory, so it reflects the most recent move.
        /// </summary>
        private bool HasCategoryChanged=true;

        //Get the images
        List<CategoryImageItem> ImageCollection=new List<CategoryImageItem>();
        /// <summary>
        /// Cursor for the next MoveNextImage call. It keeps rising past the end of the list.
        /// </summary>
        private int CurrentIndex = 0;

        /// <summary>
        /// Reads the disk straight away. If the Images folder is missing, GetDirectories throws.
        /// </summary>
        public CatalogData()
        {
            GetAllImages();

        }

        public byte[] ProductPictureData
        {
            get { return _ProductPictureData; }
            set { _ProductPictureData = value; }
        }

        public string ProductPictureFile
        {
            get { return _ProductPictureFile; }
            set { _ProductPictureFile = value; }
        }

        public string ProductPictureFormat
        {
            get { return _ProductPictureFormat; }
            set { _ProductPictureFormat = value; }
        }


        public string CurrentCategory
        {
            get 
            {
                // For entries in categories A, A, B, successive reads after each move give A, the
                // marker, then B.
                if (this.HasCategoryChanged)
                {
                    return _CurrentCategory;
                }
                else
                {
                    return "<deleterow/>";
                }
            }
            // Writes the same field that MoveNextImage compares against, so setting it changes how
            // the next move detects a new category.
            set { _CurrentCategory = value; }
        }

        public int Count
        {
            // Counts only accepted images. Files with other extensions are not included.
            get { return (this.ImageCollection.Count); }
        }

        #region Misc Functions
        private void GetAllImages()
        {
            // The path is the base directory, a separator and "Images" joined together.
            DirectoryInfo allImagesDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + Path.DirectorySeparatorChar+ "Images");
            // Only direct subfolders are scanned. Files placed directly in Images, and folders
            // nested deeper, are never read.
            DirectoryInfo[] allCatDir = allImagesDir.GetDirectories();
            foreach(DirectoryInfo catDir in allCatDir)
            {
                FileInfo[] allImageFiles = catDir.GetFiles();
                foreach (FileInfo fInfo in allImageFiles)
                {
                    //Handle the  image
                    CategoryImageItem cImg = new CategoryImageItem();
                    cImg.Category = catDir.Name;
                    cImg.FileRef = fInfo.FullName;

                    //Get byte data based on extension
                    bool noValidImageFile = false;
                    // Matching uses the lowercased name with spaces removed and checks only the
                    // ending. So "Shot.J PG" matches, and both jpg and jpeg are stored with the
                    // format "jpeg".
                    if (fInfo.Name.ToLower().Replace(" ", "").EndsWith("jpeg") || fInfo.Name.ToLower().Replace(" ", "").EndsWith("jpg"))
                    {
                        cImg.Image = File.ReadAllBytes(fInfo.FullName);
                        cImg.Format = "jpeg";
                    }
                    else if(fInfo.Name.ToLower().Replace(" ", "").EndsWith("wmf"))
                    {
                        cImg.Image = File.ReadAllBytes(fInfo.FullName);
                        cImg.Format = "wmf";
                    }
                    else if (fInfo.Name.ToLower().Replace(" ", "").EndsWith("tif"))
                    {
                        cImg.Image = File.ReadAllBytes(fInfo.FullName);
                        cImg.Format = "tif";
                    }
                    else if (fInfo.Name.ToLower().Replace(" ", "").EndsWith("png"))
                    {
                        cImg.Image = File.ReadAllBytes(fInfo.FullName);
                        cImg.Format = "png";
                    }

                    else if (fInfo.Name.ToLower().Replace(" ", "").EndsWith("pcx"))
                    {
                        cImg.Image = File.ReadAllBytes(fInfo.FullName);
                        cImg.Format = "pcx";
                    }
                    else if (fInfo.Name.ToLower().Replace(" ", "").EndsWith("ico"))
                    {
                        cImg.Image = File.ReadAllBytes(fInfo.FullName);
                        cImg.Format = "ico";
                    }
                    else if (fInfo.Name.ToLower().Replace(" ", "").EndsWith("bmp"))
                    {
                        cImg.Image = File.ReadAllBytes(fInfo.FullName);
                        cImg.Format = "bmp";
                    }
                    else if (fInfo.Name.ToLower().Replace(" ", "").EndsWith("gif"))
                    {
                        cImg.Image = File.ReadAllBytes(fInfo.FullName);
                        cImg.Format = "gif";
                    }
                    else if (fInfo.Name.ToLower().Replace(" ", "").EndsWith("emf"))
                    {
                        cImg.Image = File.ReadAllBytes(fInfo.FullName);
                        cImg.Format = "emf";
                    }

                    else
                    {
                        
                        // Unrecognised files are skipped, so no bytes are read for them.
                        noValidImageFile = true;
                    }

                    if (!noValidImageFile)
                    {
                        // Files from one folder are added together, so each category forms one
                        // contiguous run. That is what lets MoveNextImage detect changes by
                        // comparing with only the previous entry.
                        ImageCollection.Add(cImg);
                    }



                } //foreach file
            
            } //foreach category directory

        }
       

        //Index of current items
        public void MoveNextImage()
        {
            // Once the cursor passes the end, the picture fields and the flag keep their last
            // values.
            if (CurrentIndex < ImageCollection.Count)
            {
                _ProductPictureFile = ImageCollection[CurrentIndex].FileRef;
                _ProductPictureData = ImageCollection[CurrentIndex].Image;
                _ProductPictureFormat = ImageCollection[CurrentIndex].Format;

                //Set Categories
                if (ImageCollection[CurrentIndex].Category != _CurrentCategory)
                {
                    _CurrentCategory = ImageCollection[CurrentIndex].Category;
                    this.HasCategoryChanged = true;
                }
                else
                {
                    this.HasCategoryChanged = false;
                }
            }
            CurrentIndex++;
        }


        #endregion
    }


    /// <summary>
    /// Holds one image found on disk: its category folder name, its full path, its file bytes and a
    /// format word taken from the extension.
    /// </summary>
    public class CategoryImageItem
    {
        private string _Category;
        private byte[] _Image;
        private string _Format;
        private string _FileRef;

        public CategoryImageItem()
        {

        }

        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }
        public byte[] Image
        {
            get { return _Image; }
            set { _Image = value; }
        }

        public string Format
        {
            get { return _Format; }
            set { _Format = value; }
        }

        public string FileRef
        {
            get { return _FileRef; }
            set { _FileRef = value; }
        }
    }
}
