// Replacement for CSLA written for this project: placeholder.
namespace Csla { }
