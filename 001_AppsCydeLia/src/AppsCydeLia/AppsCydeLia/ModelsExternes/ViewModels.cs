/*
 * Flat display models built by DBSqlite from the cached rows. The strings it fills are empty
 * rather than null, except Summary and UriMedia, which may be null.
 */
namespace AppsCydeLia.ModelsExternes
{
    public class OfferViewModel
    {
        public int Id { get; set; }
        /// <summary>
        /// Holds the article's raw TypeArticle number.
        /// </summary>
        public int Type { get; set; }
        public int Picto { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public string Text { get; set; }
        public string Store { get; set; }
        public string UriMedia { get; set; }
        public bool bToRead { get; set; }
        public bool bFavorite { get; set; }
    }

    public class StoreViewModel
    {
        public int Id { get; set; }
        public int Picto { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// 0 when the company has no Geolocalisation row.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string UriMedia { get; set; }
        public bool bToRead { get; set; }
    }

    public class UniverseViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }
    }

    public class CategoryViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }
    }
}
