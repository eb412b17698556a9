// Stand-in for the XmlBuddy library, named in using lines only: the empty namespace lets them build.
namespace XmlBuddy { }
