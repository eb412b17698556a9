// Stand-in for the SPFSettings library, named in a using line only: the empty namespace lets it build.
namespace SPFSettings { }
